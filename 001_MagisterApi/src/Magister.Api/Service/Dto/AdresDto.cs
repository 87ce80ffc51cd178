/*
 * Address payload whose Straat property reads the "Straatnaam" key. Every value, house number
 * included, stays a string.
 */
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    public class AdresDto
    {
        [JsonProperty("Straatnaam")]
        public string Straat { get; set; }

        [JsonProperty("Huisnummer")]
        public string Huisnummer { get; set; }

        [JsonProperty("Toevoeging")]
        public string Toevoeging { get; set; }

        [JsonProperty("Postcode")]
        public string Postcode { get; set; }

        [JsonProperty("Woonplaats")]
        public string Woonplaats { get; set; }
    }
}
