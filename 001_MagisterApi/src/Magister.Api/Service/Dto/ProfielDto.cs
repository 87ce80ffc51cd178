using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    /// <summary>
    /// Een profiel als object voor dataoverdracht
    /// </summary>
    public class ProfielDto
    {
        /// <summary>
        /// De code van het profiel
        /// </summary>
        [JsonProperty("code")]
        public string Code { get; set; }
    }
}
