/*
 * Data holder for one version of an assignment submission, with student and teacher remarks, two
 * attachment sets, and its deadline, submission, start and grading dates.
 */
using System;
using System.Collections.Generic;
using Magister.Api.Enum;
using Magister.Api.Model.Common;

namespace Magister.Api.Model.Opdrachten
{
    public class OpdrachtVersie
    {
        public int Id { get; set; }

        public List<Common.Link> Links { get; set; }

        public string Vak { get; set; }

        public OpdrachtStatus Status { get; set; }

        public int OpdrachtId { get; set; }

        public string LeerlingOpmerking { get; set; }

        public string DocentOpmerking { get; set; }

        public IEnumerable<OpdrachtBijlage> LeerlingBijlagen { get; set; }

        public IEnumerable<OpdrachtBijlage> FeedbackBijlagen { get; set; }

        public DateTime InleverenVoor { get; set; }

        public DateTime? IngeleverdOp { get; set; }

        public DateTime? GestartOp { get; set; }

        public string Beoordeling { get; set; }

        public DateTime? BeoordeeldOp { get; set; }

        public int VersieNummer { get; set; }

        /// <summary>
        /// A stored flag; nothing in this class derives it from InleverenVoor or IngeleverdOp.
        /// </summary>
        public bool IsTeLaat { get; set; }
    }
}
