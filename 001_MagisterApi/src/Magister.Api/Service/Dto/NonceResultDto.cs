using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    /// <summary>
    /// Een nonce als object voor dataoverdracht
    /// </summary>
    public class NonceResultDto
    {
        /// <summary>
        /// Het bericht bij dit nonce
        /// </summary>
        [JsonProperty("Message")]
        public string Message { get; set; }

        /// <summary>
        /// Het zojuist gemaakte Nonce
        /// </summary>
        [JsonProperty("Nonce")]
        public string Nonce { get; set; }

        /// <summary>
        /// De URL waarvan dit nonce is gemaakt
        /// </summary>
        [JsonProperty("Url")]
        public string Url { get; set; }

        /// <summary>
        /// Het session-id waarbij dit nonce bekend is
        /// </summary>
        [JsonProperty("SessionId")]
        public string SessionId { get; set; }
    }
}
