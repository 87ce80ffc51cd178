/*
 * Describes one source item read from JSON, with its links, a BronSoort enum value, size,
 * placement data and parent reference. All keys match the property names one to one.
 */
using System;
using System.Collections.Generic;
using Magister.Api.Enum;
using Magister.Api.Service.Dto.Common;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    public class BronDto
    {
        [JsonProperty("Id")]
        public int Id { get; set; }
        [JsonProperty("Naam")]
        public string Naam { get; set; }
        [JsonProperty("Links")]
        public List<LinkDto> Links { get; set; }
        /// <summary>
        /// An enum bound from the JSON number or name; an unknown name fails deserialization.
        /// </summary>
        [JsonProperty("BronSoort")]
        public BronSoort BronSoort { get; set; }
        [JsonProperty("Referentie")]
        public int Referentie { get; set; }
        /// <summary>
        /// Grootte is an int, so a JSON value above int.MaxValue cannot be read into it and
        /// deserialization fails.
        /// </summary>
        [JsonProperty("Grootte")]
        public int Grootte { get; set; }
        [JsonProperty("Privilege")]
        public int Privilege { get; set; }
        [JsonProperty("Type")]
        public int Type { get; set; }
        [JsonProperty("ContentType")]
        public string ContentType { get; set; }
        [JsonProperty("GewijzigdOp")]
        public DateTime GewijzigdOp { get; set; }
        [JsonProperty("GeplaatstDoor")]
        public string GeplaatstDoor { get; set; }
        [JsonProperty("GeplaatstOp")]
        public DateTime GeplaatstOp { get; set; }
        [JsonProperty("FileBlobId")]
        public int FileBlobId { get; set; }
        [JsonProperty("ParentId")]
        public int ParentId { get; set; }
        [JsonProperty("UniqueId")]
        public string UniqueId { get; set; }
        [JsonProperty("VolgNr")]
        public int VolgNr { get; set; }
        [JsonProperty("ModuleSoort")]
        public int ModuleSoort { get; set; }
    }
}
