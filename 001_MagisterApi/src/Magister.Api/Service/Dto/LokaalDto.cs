/*
 * Room entry with Id, Naam and an optional MaxDeelnemers that stays null when absent.
 */
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    public class LokaalDto
    {
        [JsonProperty("Id")]
        public int Id { get; set; }
        [JsonProperty("Naam")]
        public string Naam { get; set; }
        [JsonProperty("MaxDeelnemers")]
        public int? MaxDeelnemers { get; set; }
    }
}
