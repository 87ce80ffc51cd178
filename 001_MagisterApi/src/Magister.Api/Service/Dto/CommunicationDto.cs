/*
 * Contact details where the JSON keys EmailAdres and EmailAdresPrive map to Email and EmailPrive.
 */
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    public class CommunicatieDto
    {
        [JsonProperty("EmailAdres")]
        public string Email { get; set; }
        [JsonProperty("EmailAdresPrive")]
        public string EmailPrive { get; set; }
        [JsonProperty("Mobiel")]
        public string Mobiel { get; set; }
    }
}
