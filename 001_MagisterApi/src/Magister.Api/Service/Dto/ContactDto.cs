/*
 * Describes a person in a message, read from JSON. The key Voornaam is bound to a property named
 * Voorletters, Tussenvoegsel to Tussenvoegsels and Naam to VolledigeNaam, so each property holds
 * whatever its key carries.
 */
using Magister.Api.Enum;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    public class ContactDto
    {
        [JsonProperty("Id")]
        public int Id { get; set; }
        [JsonProperty("Achternaam")]
        public string Achternaam { get; set; }
        [JsonProperty("Voornaam")]
        public string Voorletters { get; set; }
        [JsonProperty("Tussenvoegsel")]
        public string Tussenvoegsels { get; set; }
        [JsonProperty("Naam")]
        public string VolledigeNaam { get; set; }
        [JsonProperty("Type")]
        public ContactType Type { get; set; }
    }
}
