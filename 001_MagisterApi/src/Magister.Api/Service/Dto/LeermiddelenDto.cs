/*
 * Describes one learning resource read from JSON, with its type and licence status as enums,
 * links, a subject, validity dates and optional price data. Most scalar fields are nullable, so an
 * absent value stays null instead of 0 or DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
using Magister.Api.Enum;
using Magister.Api.Service.Dto.Common;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    public class LeermiddelenDto
    {
        [JsonProperty("Id")]
        public int Id { get; set; }
        [JsonProperty("MateriaalType")]
        public MateriaalType MateriaalType { get; set; }
        [JsonProperty("Links")]
        public List<LinkDto> Links { get; set; }
        [JsonProperty("Titel")]
        public string Titel { get; set; }
        [JsonProperty("Uitgeverij")]
        public string Uitgeverij { get; set; }
        [JsonProperty("Status")]
        public DigitaleLicentieStatus Status { get; set; }
        [JsonProperty("Start")]
        public DateTime? Start { get; set; }
        [JsonProperty("Eind")]
        public DateTime? Eind { get; set; }
        [JsonProperty("EAN")]
        public string EAN { get; set; }
        /// <summary>
        /// Newtonsoft converts the JSON string into a Uri, and a null value leaves this property
        /// null.
        /// </summary>
        [JsonProperty("PreviewImageUrl")]
        public Uri PreviewImageUrl { get; set; }
        [JsonProperty("Vak")]
        public VakDto Vak { get; set; }
        [JsonProperty("Soort")]
        public int? Soort { get; set; }
        [JsonProperty("BoekCode")]
        public string BoekCode { get; set; }
        /// <summary>
        /// Prijs, Bedrag and Schadebedrag are nullable doubles, so null marks an absent amount
        /// rather than 0.
        /// </summary>
        [JsonProperty("Prijs")]
        public double? Prijs { get; set; }
        [JsonProperty("Bedrag")]
        public double? Bedrag { get; set; }
        [JsonProperty("Nalevering")]
        public bool? Nalevering { get; set; }
        [JsonProperty("Schadebedrag")]
        public double? Schadebedrag { get; set; }
        [JsonProperty("Uitgeleverd")]
        public DateTime? Uitgeleverd { get; set; }
        /// <summary>
        /// Typed as object, so it holds whatever the JSON carries: a primitive such as a string or
        /// number, or a JToken for objects and arrays. Check the runtime type before using it.
        /// </summary>
        [JsonProperty("Ingeleverd")]
        public object Ingeleverd { get; set; }
    }
}
