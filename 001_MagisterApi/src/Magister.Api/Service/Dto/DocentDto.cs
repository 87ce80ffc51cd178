/*
 * Teacher entry in which the JSON key Docentcode maps to Code, while Id and Naam keep their names.
 */
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    public class DocentDto
    {
        [JsonProperty("Id")]
        public int Id { get; set; }
        [JsonProperty("Naam")]
        public string Naam { get; set; }
        [JsonProperty("Docentcode")]
        public string Code { get; set; }
    }
}
