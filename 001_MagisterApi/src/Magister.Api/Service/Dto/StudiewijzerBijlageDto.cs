using System;
using System.Collections.Generic;
using Magister.Api.Enum;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    /// <summary>
    /// Een bijlage die bij een studiewijzeronderdeel hoort als object voor dataoverdracht
    /// </summary>
    public class StudiewijzerBijlageDto
    {
        /// <summary>
        /// Het Id
        /// </summary>
        [JsonProperty("Id")]
        public int Id { get; set; }

        /// <summary>
        /// Waar het onderdeel vandaan komt
        /// </summary>
        [JsonProperty("BronSoort")]
        public BronSoort BronSoort { get; set; }

        /// <summary>
        /// De naam van de bijlage
        /// </summary>
        [JsonProperty("Naam")]
        public string Naam { get; set; }

        /// <summary>
        /// De grootte van de bijlage
        /// </summary>
        [JsonProperty("Grootte")]
        public int Grootte { get; set; }

        /// <summary>
        /// Het contenttype van de bijlage
        /// </summary>
        [JsonProperty("ContentType")]
        public string ContentType { get; set; }

        /// <summary>
        /// Het volgnummer binnen de bijlages
        /// </summary>
        [JsonProperty("Volgnr")]
        public int Volgnr { get; set; }

        /// <summary>
        /// Een collectie van links
        /// </summary>
        [JsonProperty("Links")]
        public List<Link> Links { get; set; }

        /// <summary>
        /// De datum waarop een bijlage zichtbaar wordt
        /// </summary>
        [JsonProperty("Zichtbaar")]
        public DateTime? Zichtbaar { get; set; }

        /// <summary>
        /// Het moduletype binnen een studiewijzer
        /// </summary>
        [JsonProperty("ModuleSoort")]
        public ModuleSoort ModuleSoort { get; set; }

        /// <summary>
        /// Het ID van de studiewijzer
        /// </summary>
        [JsonProperty("Referentie")]
        public int Referentie { get; set; }

        /// <summary>
        /// Het ID van het bovenliggende onderdeel
        /// </summary>
        [JsonProperty("ParentId")]
        public int ParentId { get; set; }
    }
}
