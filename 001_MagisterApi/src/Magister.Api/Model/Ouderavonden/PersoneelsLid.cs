/*
 * Staff member with an id, name and Docentcode, filled from PersoneelslidDto. Internal setters
 * keep outside code from changing it, while JsonProperty still lets Json.NET restore the values.
 */
using Magister.Api.Service.Dto.Ouderavonden;
using Newtonsoft.Json;

namespace Magister.Api.Model.Ouderavonden
{
    public class PersoneelsLid
    {
        internal PersoneelsLid()
        { }

        internal PersoneelsLid(
            PersoneelslidDto dto)
        {
            Id = dto.Id;
            Naam = dto.Naam;
            Docentcode = dto.Docentcode;
        }

        [JsonProperty]
        public int Id { get; internal set; }
        [JsonProperty]
        public string Naam { get; internal set; }
        [JsonProperty]
        public string Docentcode { get; internal set; }
    }
}
