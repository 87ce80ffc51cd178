using System.Collections.Generic;

namespace Magister.Api.Service.Dto
{
    /// <summary>
    /// Een lijst met studiewijzeronderdelen als object voor dataoverdracht
    /// </summary>
    public class StudiewijzerOnderdelenResponse
    {
        /// <summary>
        /// De collectie van onderdelen
        /// </summary>
        public List<StudiewijzerOnderdeelDto> Items { get; set; }
    }
}
