/*
 * Carries the display data of one entry and derives its shown text; BehaaldOp equal to
 * DateTime.MinValue serves as the "not set" value for both IsBehaald and Behaald.
 */
using System;
using Magister.Api.Enum;
using DravaRel.Utils.Extensions;

namespace Magister.Core.ViewModels
{
    public class LaatsteCijferDetailViewModel
    {
        public bool IsVOStructuur { get; set; }

        public string Waarde { get; set; }

        public string Omschrijving { get; set; }

        public DateTime IngevoerdOp { get; set; }

        public DateTime BehaaldOp { get; set; }

        public decimal Weegfactor { get; set; }

        public string VakOmschrijving { get; set; }

        public ObjectState ObjectState { get; set; }

        public CijferStates CijferStates { get; set; }

        public bool IsBehaald => BehaaldOp != DateTime.MinValue;

        public string Behaald => BehaaldOp == DateTime.MinValue ? "-" : "behaald";

        /// <summary>
        /// With VakOmschrijving "A" and Omschrijving "B", Header is "A" and Detail "B"; with
        /// VakOmschrijving empty, Header is "B" and Detail is empty, so the text never appears
        /// twice.
        /// </summary>
        public string Header => !string.IsNullOrEmpty(VakOmschrijving) ? VakOmschrijving : Omschrijving;

        public string Detail => !string.IsNullOrEmpty(VakOmschrijving) ? Omschrijving : string.Empty;
    }
}
