using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    /// <summary>
    /// Een studie als object voor dataoverdracht
    /// </summary>
    public class StudieDto
    {
        /// <summary>
        /// Het id
        /// </summary>
        [JsonProperty("Id")]
        public int Id { get; set; }

        /// <summary>
        /// De code van het vak
        /// </summary>
        [JsonProperty("Code")]
        public string Code { get; set; }
    }
}
