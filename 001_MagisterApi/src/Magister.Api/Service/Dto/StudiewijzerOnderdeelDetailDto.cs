using System;
using System.Collections.Generic;
using Magister.Api.Enum;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    /// <summary>
    /// Een onderdeel in een studiewijzer als object voor dataoverdracht
    /// </summary>
    public class StudiewijzerOnderdeelDetailDto
    {
        /// <summary>
        /// Het Id
        /// </summary>
        [JsonProperty("Id")]
        public int Id { get; set; }

        /// <summary>
        /// De datum vanaf wanneer dit onderdeel kan worden bekeken
        /// </summary>
        [JsonProperty("Van")]
        public DateTime? Van { get; set; }

        /// <summary>
        /// De datum tot aan wanneer dit onderdeel kan worden bekeken
        /// </summary>
        [JsonProperty("TotEnMet")]
        public DateTime? TotEnMet { get; set; }

        /// <summary>
        /// De titel van dit studiewijzeronderdeel
        /// </summary>
        [JsonProperty("Titel")]
        public string Titel { get; set; }

        /// <summary>
        /// De inhoud van dit onderdeel in HTML
        /// </summary>
        [JsonProperty("Omschrijving")]
        public string Html { get; set; }

        /// <summary>
        /// Een collectie van bronnen
        /// </summary>
        [JsonProperty("Bronnen")]
        public List<StudiewijzerBijlageDto> Bronnen { get; set; }

        /// <summary>
        /// Bepaalt of dit onderdeel in de app zichtbaar moet zijn 
        /// </summary>
        [JsonProperty("IsZichtbaar")]
        public bool IsZichtbaar { get; set; }

        /// <summary>
        /// De kleur die bij dit studiewijzeronderdeel moet passen
        /// </summary>
        [JsonProperty("Kleur")]
        public Kleur Kleur { get; set; }

        /// <summary>
        /// Het volgnummer binnen een studiewijzer
        /// </summary>
        [JsonProperty("Volgnummer")]
        public int Volgnummer { get; set; }
    }
}
