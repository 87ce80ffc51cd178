/*
 * Holds one calendar appointment read from JSON through Newtonsoft.Json, and each property is
 * bound to its key by a JsonProperty attribute rather than by its own name. Several C# names
 * differ from their keys: Start maps to Begin, Omschrijving to Onderwerp and LesuurTotMet to
 * LesuurTM. Renaming a property is therefore harmless, but editing an attribute string breaks the
 * mapping. Nested lists reuse the BijlageDto, VakDto, DocentDto and LokaalDto types.
 */
using System;
using System.Collections.Generic;
using Magister.Api.Service.Dto.Common;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    public class AfspraakDto
    {
        [JsonProperty("Id")]
        public int Id { get; set; }
        [JsonProperty("InfoType")]
        public int InfoType { get; set; }
        [JsonProperty("Inhoud")]
        public string Inhoud { get; set; }

        /// <summary>
        /// Aanvangstijdstip
        /// </summary>
        [JsonProperty("Start")]
        public DateTime Begin { get; set; }

        /// <summary>
        /// Eindtijdstip
        /// </summary>
        [JsonProperty("Einde")]
        public DateTime Einde { get; set; }
        /// <summary>
        /// This is nullable, so a null or absent LesuurVan key leaves null instead of 0. LesuurTM
        /// below works the same way.
        /// </summary>
        [JsonProperty("LesuurVan")]
        public int? Lesuur { get; set; }
        [JsonProperty("LesuurTotMet")]
        public int? LesuurTM { get; set; }
        [JsonProperty("Type")]
        public int Type { get; set; }
        [JsonProperty("Subtype")]
        public int Subtype { get; set; }
        [JsonProperty("Status")]
        public int Status { get; set; }

        /// <summary>
        /// Titel
        /// </summary>
        [JsonProperty("Omschrijving")]
        public string Onderwerp { get; set; }
        [JsonProperty("Lokatie")]
        public string Lokatie { get; set; }
        [JsonProperty("DuurtHeleDag")]
        public bool DuurtHeleDag { get; set; }
        [JsonProperty("HeeftBijlagen")]
        public bool HeeftBijlagen { get; set; }
        [JsonProperty("WeergaveType")]
        public int WeergaveType { get; set; }

        /// <summary>
        /// Huiswerk, toetsen / toetsweek, praktische opdracht
        /// </summary>
        [JsonProperty("Aantekening")]
        public string Aantekening { get; set; }
        [JsonProperty("Afgerond")]
        public bool Afgerond { get; set; }

        /// <summary>
        /// Lists stay null when their key is absent from the JSON, and an empty JSON array gives an
        /// empty list, so check for null before iterating.
        /// </summary>
        [JsonProperty("Bijlagen")]
        public List<BijlageDto> Bijlagen { get; set; }

        [JsonProperty("Vakken")]
        public List<VakDto> Vakken { get; set; }

        [JsonProperty("Docenten")]
        public List<DocentDto> Docenten { get; set; }

        [JsonProperty("OpdrachtId")]
        public int OpdrachtId { get; set; }
        [JsonProperty("Lokalen")]
        public List<LokaalDto> Lokalen { get; set; }

        /// <summary>
        /// Het tijdstip waarop het huiswerk (alleen in het geval van huiswerk) is opgegeven
        /// </summary>
        [JsonProperty("TaakAangemaaktOp")]
        public DateTime TaakAangemaaktOp { get; set; }
        /// <summary>
        /// Like TaakAangemaaktOp, this is a non-nullable DateTime, so a missing key leaves
        /// DateTime.MinValue rather than null.
        /// </summary>
        [JsonProperty("TaakGewijzigdOp")]
        public DateTime TaakGewijzigdOp { get; set; }
        [JsonProperty("IsOnlineDeelname")]
        public bool IsOnlineDeelname { get; set; }
    }
}
