using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    /// <summary>
    /// Een post met informatie waarvan een nonce gemaakt moet worden als object voor dataoverdracht
    /// </summary>
    public class NoncePostDto
    {
        /// <summary>
        /// De URL waarvan een nonce gemaakt moet worden
        /// </summary>
        [JsonProperty("Url")]
        public string Url { get; set; }
    }
}
