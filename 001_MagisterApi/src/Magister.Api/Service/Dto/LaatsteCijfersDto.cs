using System;
using System.Collections.Generic;

namespace Magister.Api.Service.Dto
{
    /// <summary>
    /// These are public fields, not properties. Newtonsoft binds public fields by name, so renaming
    /// one changes its key.
    /// </summary>
    public class LaatsteCijfersDto
    {
        public List<LaatsteCijferDto> Items;                //	array<LaatsteCijfer>    Een array met cijfers.
        public LaatsteCijferLinksDto Links;                 //	Links	                Links, deze verschillen op basis van uw persoonlijke data op het moment van de oproep.
        public int TotalCount;                              //	Integer                 De totaal aantal cijfers.
        
        public LaatsteCijfersDto()
        {
            
        }
    }

    /// <summary>
    /// There are no JsonProperty attributes here, so each property name is the JSON key it binds
    /// to.
    /// </summary>
    public class LaatsteCijferDto
    {
        public int KolomId { get; set; }

        public string Omschrijving { get; set; }

        /// <summary>
        /// IngevoerdOp and BehaaldOp are nullable, so either date may be absent.
        /// </summary>
        public DateTime? IngevoerdOp { get; set; }

        public LaatsteCijfersVakDto Vak { get; set; }

        public string Waarde { get; set; }

        /// <summary>
        /// Held as double, so a weight such as 0.1 is approximate.
        /// </summary>
        public double Weegfactor { get; set; }

        public bool IsVoldoende { get; set; }

        public bool TeltMee { get; set; }

        public bool MoetInhalen { get; set; }

        public bool HeeftVrijstelling { get; set; }

        public DateTime? BehaaldOp { get; set; }
    }

    public class LaatsteCijfersVakDto
    {
        public string Code { get; set; }
        public string Omschrijving { get; set; }
    }

    public class LaatsteCijferLinksDto
    {
        public LaatsteCijferLinkDto Voortgangscijfers;      //	Link	Link naar alle cijfers.
        public LaatsteCijferLinkDto First;                  //	Link	Link naar de eerste resultaten.
        public LaatsteCijferLinkDto Last;                   //	Link	Link naar de laatste resultaten.
    }

    public class LaatsteCijferLinkDto
    {
        /// <summary>
        /// Kept as a plain string, so no URI validation happens while reading.
        /// </summary>
        public string Href; //     String	Href
    }
}
