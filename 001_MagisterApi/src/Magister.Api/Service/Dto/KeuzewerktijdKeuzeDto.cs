/*
 * Describes one choice within a period, with its times, teachers, rooms, participant counts and a
 * KeuzewerktijdStatus enum, all read from JSON keys of the same names.
 */
using System;
using System.Collections.Generic;
using Magister.Api.Enum;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    public class KeuzewerktijdKeuzeDto
    {
        [JsonProperty("Id")]
        public int Id { get; set; }
        [JsonProperty("Begin")]
        public DateTime Begin { get; set; }
        [JsonProperty("Einde")]
        public DateTime Einde { get; set; }
        [JsonProperty("Docenten")]
        public List<DocentDto> Docenten { get; set; }
        [JsonProperty("Lokalen")]
        public List<LokaalDto> Lokalen { get; set; }
        [JsonProperty("Omschrijving")]
        public string Omschrijving { get; set; }
        [JsonProperty("Inhoud")]
        public string Inhoud { get; set; }
        /// <summary>
        /// Nullable, unlike AantalDeelnemers, so a null limit can be told apart from a limit of 0.
        /// </summary>
        [JsonProperty("MaxDeelnemers")]
        public int? MaxDeelnemers { get; set; }
        [JsonProperty("AantalDeelnemers")]
        public int AantalDeelnemers { get; set; }
        /// <summary>
        /// An unknown status name in the JSON fails deserialization, while an unknown number is
        /// stored as is.
        /// </summary>
        [JsonProperty("Status")]
        public KeuzewerktijdStatus Status { get; set; }
    }
}
