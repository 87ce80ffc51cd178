using System;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    /// <summary>
    /// Een terugkomregeling als object voor dataoverdracht
    /// </summary>
    public class TerugkommaatregelGetDto
    {
        /// <summary>
        /// Het ID
        /// </summary>
        [JsonProperty("Id")]
        public int Id { get; set; }

        /// <summary>
        /// Datum en tijd waarop de maatregel begint
        /// </summary>
        [JsonProperty("Begin")]
        public DateTime Begin { get; set; }

        /// <summary>
        /// Datum en tijd waarop de maatregel eindigt
        /// </summary>
        [JsonProperty("Einde")]
        public DateTime Einde { get; set; }

        /// <summary>
        /// De omschrijving
        /// </summary>
        [JsonProperty("Omschrijving")]
        public string Omschrijving { get; set; }

        /// <summary>
        /// De maatregel
        /// </summary>
        [JsonProperty("Maatregel")]
        public MaatregelGetDto Maatregel { get; set; }
    }
}
