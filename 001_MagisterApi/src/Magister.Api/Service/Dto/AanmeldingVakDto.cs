/*
 * JSON shape of one subject within a registration. Keys are mostly lowercase; docent binds to
 * DocentCode, and HeeftOntheffing keeps Pascal case. Json.NET falls back to case-insensitive
 * matching when reading, so key casing matters mainly when writing.
 */
using System;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    public class AanmeldingVakDto
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("studieVakId")]
        public int StudieVakId { get; set; }

        [JsonProperty("studieId")]
        public int StudieId { get; set; }

        [JsonProperty("afkorting")]
        public string Afkorting { get; set; }

        [JsonProperty("omschrijving")]
        public string Omschrijving { get; set; }

        [JsonProperty("vrijstelling")]
        public bool Vrijstelling { get; set; }

        [JsonProperty("HeeftOntheffing")]
        public bool HeeftOntheffing { get; set; }

        [JsonProperty("volgnr")]
        public int Volgnr { get; set; }

        [JsonProperty("docent")]
        public string DocentCode { get; set; }

        /// <summary>
        /// Nullable, so an absent or null begindatum or einddatum stays null instead of becoming
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty("begindatum")]
        public DateTime? BeginDatum { get; set; }

        [JsonProperty("einddatum")]
        public DateTime? EindDatum { get; set; }

        [JsonProperty("hogerNiveau")]
        public bool HogerNiveau { get; set; }
    }
}
