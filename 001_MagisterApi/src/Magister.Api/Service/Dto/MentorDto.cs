using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    /// <summary>
    /// Een mentor als object voor dataoverdracht
    /// </summary>
    public class MentorDto
    {
        /// <summary>
        /// De naam van de mentor
        /// </summary>
        [JsonProperty("naam")]
        public string Naam { get; set; }

        /// <summary>
        /// De code van de mentor
        /// </summary>
        [JsonProperty("code")]
        public string Code { get; set; }
    }
}
