using System;
using System.Collections.Generic;
using Magister.Api.Enum;
using Magister.Api.Model.Opdrachten;
using Magister.Api.Service.Dto.Common;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto.Opdrachten
{
    /// <summary>
    /// Een opdracht als object voor dataoverdracht
    /// </summary>
    public class OpdrachtDto
    {
        /// <summary>
        /// Het id van deze opdracht
        /// </summary>
        [JsonProperty("Id")]
        public int Id { get; set; }

        /// <summary>
        /// De titel van deze opdracht
        /// </summary>
        [JsonProperty("Titel")]
        public string Titel { get; set; }

        /// <summary>
        /// Het vak van deze opdracht
        /// </summary>
        [JsonProperty("Vak")]
        public string Vak { get; set; }

        /// <summary>
        /// De status van deze opdracht
        /// </summary>
        [JsonProperty("StatusLaatsteOpdrachtVersie")]
        public OpdrachtStatus StatusLaatsteOpdrachtVersie { get; set; }

        /// <summary>
        /// De eind datum van deze opdracht
        /// </summary>
        [JsonProperty("InleverenVoor")]
        public DateTime InleverenVoor { get; set; }

        /// <summary>
        /// De datum wanneer deze opdracht is ingeleverd
        /// </summary>
        [JsonProperty("IngeleverdOp")]
        public DateTime? IngeleverdOp { get; set; }

        /// <summary>
        /// Het versienummer van deze opdracht
        /// </summary>
        [JsonProperty("LaatsteOpdrachtVersienummer")]
        public int LaatsteOpdrachtVersienummer { get; set; }

        /// <summary>
        /// Collectie van bijlages
        /// </summary>
        [JsonProperty("Bijlagen")]
        public List<BijlageDto> Bijlagen { get; set; }

        /// <summary>
        /// Collectie van docenten voor deze opdracht
        /// </summary>
        [JsonProperty("Docenten")]
        public List<DocentDto> Docenten { get; set; }

        /// <summary>
        /// Omschrijving van deze opdracht
        /// </summary>
        [JsonProperty("Omschrijving")]
        public string Omschrijving { get; set; }

        /// <summary>
        /// Beoordeling van deze opdracht
        /// </summary>
        [JsonProperty("Beoordeling")]
        public string Beoordeling { get; set; }

        /// <summary>
        /// De datum wanneer deze opdracht wordt beoordeeld
        /// </summary>
        [JsonProperty("BeoordeeldOp")]
        public DateTime? BeoordeeldOp { get; set; }

        /// <summary>
        /// Bepaalt of een leerling deze opdracht opnieuw mag inleveren
        /// </summary>
        [JsonProperty("OpnieuwInleveren")]
        public bool OpnieuwInleveren { get; set; }

        /// <summary>
        /// Bepaalt of deze opdracht is afgesloten 
        /// </summary>
        [JsonProperty("Afgesloten")]
        public bool Afgesloten { get; set; }

        /// <summary>
        /// Bepaalt of deze opdracht nog kan worden ingeleverd door de leerling
        /// </summary>
        [JsonProperty("MagInleveren")]
        public bool MagInleveren { get; set; }

        /// <summary>
        /// De te gebruiken links
        /// </summary>
        [JsonProperty("Links")]
        public List<LinkDto> Links { get; set; }

        /// <summary>
        /// De versienavigatieitems
        /// </summary>
        [JsonProperty("VersieNavigatieItems")]
        public List<VersieNavigatieDto> VersieNavigatieItems { get; set; }
    }
}
