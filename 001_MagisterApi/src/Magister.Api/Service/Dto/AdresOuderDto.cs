/*
 * Parent address payload with lowercase keys; "plaats" binds to Woonplaats.
 */
using Magister.Api.Exceptions;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    public class AdresOuderDto
    {
        [JsonProperty("straat")]
        public string Straat { get; set; }

        [JsonProperty("huisnummer")]
        public string Huisnummer { get; set; }

        [JsonProperty("toevoeging")]
        public string Toevoeging { get; set; }

        [JsonProperty("postcode")]
        public string Postcode { get; set; }

        [JsonProperty("plaats")]
        public string Woonplaats { get; set; }

        /// <summary>
        /// JsonIgnore means PersonId is never read from or written to JSON, so code must set it.
        /// </summary>
        [JsonIgnore]
        public int PersonId { get; set; }
    }
}
