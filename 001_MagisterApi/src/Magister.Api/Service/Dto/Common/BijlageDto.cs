/*
 * JSON shapes for an attachment and its links, with each property mapped by JsonProperty to a
 * server field of the same name.
 */
using Magister.Api.Enum;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Magister.Api.Service.Dto.Common
{
    public class BijlageDto
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Naam")]
        public string Naam { get; set; }

        [JsonProperty("BronSoort")]
        public BronSoort BronSoort { get; set; }

        [JsonProperty("ContentType")]
        public string ContentType { get; set; }

        /// <summary>
        /// Declared as long, so sizes beyond the int range still deserialize.
        /// </summary>
        [JsonProperty("Grootte")]
        public long Grootte { get; set; }

        /// <summary>
        /// Nullable, so a missing or null date stays null instead of DateTime.MinValue.
        /// </summary>
        [JsonProperty("Datum")]
        public DateTime? Datum { get; set; }

        [JsonProperty("Links")]
        public List<LinkDto> Links { get; set; }

        [JsonProperty("Url")]
        public string Url { get; set; }
    }

    public class LinkDto
    {
        [JsonProperty("Rel")]
        public string Rel { get; set; }

        [JsonProperty("Href")]
        public string Href { get; set; }
    }
}
