using System;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    /// <summary>
    /// Een persoon als object voor dataoverdracht
    /// </summary>
    public class PersoonDto
    {
        /// <summary>
        /// Het Id
        /// </summary>
        [JsonProperty("Id")]
        public int Id { get; set; }

        /// <summary>
        /// De roepnaam
        /// </summary>
        [JsonProperty("Roepnaam")]
        public string Roepnaam { get; set; }

        /// <summary>
        /// Het tussenvoegsel
        /// </summary>
        [JsonProperty("Tussenvoegsel")]
        public string Tussenvoegsel { get; set; }

        /// <summary>
        /// De achternaam
        /// </summary>
        [JsonProperty("Achternaam")]
        public string Achternaam { get; set; }

        /// <summary>
        /// De officiële voornamen
        /// </summary>
        [JsonProperty("OfficieleVoornamen")]
        public string OfficieleVoornamen { get; set; }

        /// <summary>
        /// De voorletters
        /// </summary>
        [JsonProperty("Voorletters")]
        public string Voorletters { get; set; }

        /// <summary>
        /// De officiële tussenvoegsels
        /// </summary>
        [JsonProperty("OfficieleTussenvoegsels")]
        public string OfficieleTussenvoegsels { get; set; }

        /// <summary>
        /// De officiële achternaam
        /// </summary>
        [JsonProperty("OfficieleAchternaam")]
        public string OfficieleAchternaam { get; set; }

        /// <summary>
        /// De geboortedatum
        /// </summary>
        [JsonProperty("Geboortedatum")]
        public DateTime Geboortedatum { get; set; }

        /// <summary>
        /// De geboorteAchternaam
        /// </summary>
        [JsonProperty("GeboorteAchternaam")]
        public string GeboorteAchternaam { get; set; }

        /// <summary>
        /// De geboortenaam tussenvoegsel
        /// </summary>
        [JsonProperty("GeboortenaamTussenvoegsel")]
        public string GeboortenaamTussenvoegsel { get; set; }

        /// <summary>
        /// Geeft aan of de geboortenaam moet worden gebruikt
        /// </summary>
        [JsonProperty("GebruikGeboortenaam")]
        public bool GebruikGeboortenaam { get; set; }
    }
}
