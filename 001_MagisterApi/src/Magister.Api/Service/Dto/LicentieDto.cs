/*
 * The JSON key Licentie maps to Omschrijving, and ToonWachtwoordVergetenOptie maps to
 * ToonWachtwoordVergeten.
 */
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    public class LicentieDto
    {
        [JsonProperty("Licentie")]
        public string Omschrijving { get; set; }
        [JsonProperty("ToonWachtwoordVergetenOptie")]
        public bool ToonWachtwoordVergeten { get; set; }
    }
}
