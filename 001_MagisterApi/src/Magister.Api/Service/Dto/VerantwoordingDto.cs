using System;
using Magister.Api.Enum;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    /// <summary>
    /// Een verantwoording als object voor dataoverdracht
    /// </summary>
    public class VerantwoordingDto
    {
        /// <summary>
        /// Het ID van deze verantwoording
        /// </summary>
        [JsonProperty("Id")]
        public int Id { get; set; }

        /// <summary>
        /// Datum en tijd waarop deze verantwoording begint
        /// </summary>
        [JsonProperty("Start")]
        public DateTime Start { get; set; }

        /// <summary>
        /// Datum en tijd waarop deze verantwoording eindigt
        /// </summary>
        [JsonProperty("Eind")]
        public DateTime Eind { get; set; }

        /// <summary>
        /// Het nummer van het lesuur waarop dit betreft
        /// </summary>
        [JsonProperty("Lesuur")]
        public int Lesuur { get; set; }

        /// <summary>
        /// Geeft aan of het afwezig zijn kwalificeerd als geoorloofd
        /// </summary>
        [JsonProperty("Geoorloofd")]
        public bool Geoorloofd { get; set; }

        /// <summary>
        /// Het ID van de gerelateerde afspraak
        /// </summary>
        [JsonProperty("AfspraakId")]
        public int AfspraakId { get; set; }

        /// <summary>
        /// Een mogelijke omschrijving
        /// </summary>
        [JsonProperty("Omschrijving")]
        public string Omschrijving { get; set; }

        /// <summary>
        /// Het verantwoordingstype
        /// </summary>
        [JsonProperty("VerantwoordingType")]
        public VerantwoordingType VerantwoordingType { get; set; }

        /// <summary>
        /// De code van het type dit verantwoording is
        /// </summary>
        [JsonProperty("Code")]
        public string Code { get; set; }

        /// <summary>
        /// Een afspraak bij de verantwoording, indien aanwezig
        /// </summary>
        [JsonProperty("Afspraak")]
        public AfspraakDto Afspraak { get; set; }
    }
}
