/*
 * Group reference with Id and Omschrijving under JSON keys of the same names.
 */
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    public class GroepDto
    {
        [JsonProperty("Id")]
        public int Id { get; set; }
        [JsonProperty("Omschrijving")]
        public string Omschrijving { get; set; }
    }
}
