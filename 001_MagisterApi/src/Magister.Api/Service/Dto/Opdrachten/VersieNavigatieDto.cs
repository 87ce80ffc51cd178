using System.Collections.Generic;
using Magister.Api.Service.Dto.Common;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto.Opdrachten
{
    /// <summary>
    /// Met dit object wordt aangegeven welke versies er zijn voor deze opdracht
    /// </summary>
    public class VersieNavigatieDto
    {
        /// <summary>
        /// Het ID
        /// </summary>
        [JsonProperty("Id")]
        public int Id { get; set; }

        /// <summary>
        /// De omschrijving van dit versienummer
        /// </summary>
        [JsonProperty("Omschrijving")]
        public string Omschrijving { get; set; }

        /// <summary>
        /// De te gebruiken links
        /// </summary>
        [JsonProperty("Links")]
        public List<LinkDto> Links { get; set; }
    }
}
