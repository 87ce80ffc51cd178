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
    public class OpdrachtVersieDto
    {
        /// <summary>
        /// Het Id van deze opdracht
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// De links bij deze opdracht
        /// </summary>
        public List<LinkDto> Links { get; set; }

        /// <summary>
        /// Het vak bij deze opdracht
        /// </summary>
        public string Vak { get; set; }

        /// <summary>
        /// De status van deze opdracht
        /// </summary>
        public OpdrachtStatus Status { get; set; }

        /// <summary>
        /// Het id van  de opdracht
        /// </summary>
        public int OpdrachtId { get; set; }

        /// <summary>
        /// De opmerkingen van de leerling
        /// </summary>
        public string LeerlingOpmerking { get; set; }

        /// <summary>
        /// De opmerkingen van de docent
        /// </summary>
        public string DocentOpmerking { get; set; }

        /// <summary>
        /// Een lijst met bijlages
        /// </summary>
        public IEnumerable<BijlageDto> LeerlingBijlagen { get; set; }

        /// <summary>
        /// De feedback
        /// </summary>
        public IEnumerable<BijlageDto> FeedbackBijlagen { get; set; }

        /// <summary>
        /// De einddatum van deze opdracht
        /// </summary>
        public DateTime InleverenVoor { get; set; }

        /// <summary>
        /// De datum waarop deze opdracht is ingeleverd
        /// </summary>
        public DateTime? IngeleverdOp { get; set; }

        /// <summary>
        /// De datum waarop deze opdracht is gestart
        /// </summary>
        public DateTime? GestartOp { get; set; }

        /// <summary>
        /// De beoordeling van deze opdracht
        /// </summary>
        public string Beoordeling { get; set; }

        /// <summary>
        /// De datum waarop deze opdracht is beoordeeld
        /// </summary>
        public DateTime? BeoordeeldOp { get; set; }

        /// <summary>
        /// Het versienummer van deze opdracht
        /// </summary>
        public int VersieNummer { get; set; }

        /// <summary>
        /// Geeft aan of deze opdracht te laat is of niet
        /// </summary>
        public bool IsTeLaat { get; set; }
    }
}
