using Newtonsoft.Json;
using System;
using System.Security.Cryptography;

namespace DravaRel.Models.Entities.Accounts
{
    /// <summary>
    /// Person data inside Account. UpdateAccount copies only Id, Roepnaam, Tussenvoegsel,
    /// Achternaam and Voorletters into the Medewerker; the official and birth names, Geboortedatum
    /// and GebruikGeboortenaam are not carried over. Geboortedatum is a plain DateTime, so a
    /// missing value reads as DateTime.MinValue. A missing Id reads as 0, the same value
    /// UserAccount uses when Persoon is absent.
    /// </summary>
    public class Persoon
    {
        /// <summary>
        /// De persoon Id.
        /// </summary>
        [JsonProperty("Id")]
        public int Id { get; set; }

        /// <summary>
        /// De persoon korte voornaam.
        /// </summary>
        [JsonProperty("Roepnaam")]
        public string Roepnaam { get; set; }

        /// <summary>
        /// De persoon tussenvoegsel.
        /// </summary>
        [JsonProperty("Tussenvoegsel")]
        public string Tussenvoegsel { get; set; }

        /// <summary>
        /// De persoon achternaam.
        /// </summary>
        [JsonProperty("Achternaam")]
        public string Achternaam { get; set; }

        /// <summary>
        /// De persoon officiële voornamen.
        /// </summary>
        [JsonProperty("OfficieleVoornamen")]
        public string OfficieleVoornamen { get; set; }

        /// <summary>
        /// De persoon voorletters.
        /// </summary>
        [JsonProperty("Voorletters")]
        public string Voorletters { get; set; }

        /// <summary>
        /// De persoon officiële tussenvoegsel.
        /// </summary>
        [JsonProperty("OfficieleTussenvoegsels")]
        public string OfficieleTussenvoegsels { get; set; }

        /// <summary>
        /// De persoon officiële achternaam.
        /// </summary>
        [JsonProperty("OfficieleAchternaam")]
        public string OfficieleAchternaam { get; set; }

        /// <summary>
        /// De persoon geboortedatum.
        /// </summary>
        [JsonProperty("Geboortedatum")]
        public DateTime Geboortedatum { get; set; }

        /// <summary>
        /// De persoon geboorte achternaam.
        /// </summary>
        [JsonProperty("GeboorteAchternaam")]
        public string GeboorteAchternaam { get; set; }

        /// <summary>
        /// De persoon geboortenaam tussenvoegsel.
        /// </summary>
        [JsonProperty("GeboortenaamTussenvoegsel")]
        public string GeboortenaamTussenvoegsel { get; set; }

        /// <summary>
        /// De persoon gebruik geboortenaam.
        /// </summary>
        [JsonProperty("GebruikGeboortenaam")]
        public bool GebruikGeboortenaam { get; set; }
    }
}
