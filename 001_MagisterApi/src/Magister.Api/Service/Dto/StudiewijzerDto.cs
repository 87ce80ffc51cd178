using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    /// <summary>
    /// Een studiewijzer als object voor dataoverdracht
    /// </summary>
    public class StudiewijzerDto
    {
        /// <summary>
        /// De id van de studiewijzer
        /// </summary>
        [JsonProperty("Id")]
        public int Id { get; set; }

        /// <summary>
        /// De datum vanaf wanneer deze studiewijzer is
        /// </summary>
        [JsonProperty("Van")]
        public DateTime? Van { get; set; }

        /// <summary>
        /// De datum tot aan wanneer deze studiewijzer is
        /// </summary>
        [JsonProperty("TotEnMet")]
        public DateTime? TotEnMet { get; set; }

        /// <summary>
        /// De vakcodes waarbij deze studiewijzer behoort
        /// </summary>
        [JsonProperty("VakCodes")]
        public List<string> VakCodes { get; set; }

        /// <summary>
        /// De titel van de studiewijzer
        /// </summary>
        [JsonProperty("Titel")]
        public string Titel { get; set; }

        /// <summary>
        /// Bepaalt of deze studiewijzer in het leerlingarchief zit
        /// </summary>
        [JsonProperty("InLeerlingArchief")]
        public bool InLeerlingArchief { get; set; }

        /// <summary>
        /// De onderdelen
        /// </summary>
        [JsonProperty("Onderdelen")]
        public StudiewijzerOnderdelenResponse Onderdelen { get; set; }

        /// <summary>
        /// Bepaalt of deze studiewijzer een project is
        /// </summary>
        [JsonIgnore]
        public bool IsProject { get; set; }
    }
}
