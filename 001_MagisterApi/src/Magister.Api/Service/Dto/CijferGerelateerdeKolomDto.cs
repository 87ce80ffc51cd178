using System;
using Magister.Api.Enum;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    /// <summary>
    /// Every JsonProperty key here must stay exactly as sent, even where its casing differs from
    /// similar keys such as "KolomNaam" in other DTOs.
    /// </summary>
    public class CijferGerelateerdeKolomDto
    {
        [JsonProperty("Lesperiode")]
        public string Lesperiode { get; set; } // String.  De lesperiode waarin dit cijfer is toegekend
        [JsonProperty("Studie")]
        public string Studie { get; set; } // String.  De studie
        [JsonProperty("Kolomnaam")]
        public string Kolomnaam { get; set; } // String.  De naam van de gerelateerde kolom
        [JsonProperty("Kolomnr")]
        public int Kolomnr { get; set; } // Integer.  Het volgnummer van de gerelateerde kolom
        [JsonProperty("Cijferperiode")]
        public string Cijferperiode { get; set; } // String.  De cijferperiode waarin dit cijfer is toegekend
        [JsonProperty("TypeWeegfactor")]
        public string TypeWeegfactor { get; set; } // String.  Het type weegfactor
        [JsonProperty("Groep")]
        public string Groep { get; set; } // String.  De groep uit Agenda & Schema
        /// <summary>
        /// Held as decimal, so a weight such as 0.1 is kept exactly.
        /// </summary>
        [JsonProperty("Weegfactor")]
        public decimal Weegfactor { get; set; } // Decimal.  De weging
        [JsonProperty("Cijfer")]
        public string Cijfer { get; set; } // String.  De cijferwaarde
        [JsonProperty("TeltMee")]
        public bool TeltMee { get; set; } // Boolean.  Wel of niet meetellen in gemiddelde
        [JsonProperty("CVak")]
        public string CVak { get; set; } // String.  Vakafkorting
        [JsonProperty("VolgNr")]
        public int VolgNr { get; set; } // Integer.  Het aantal keren dat een opdracht is behaald. Relevant voor Elo-opdrachten
        /// <summary>
        /// The wire value is an integer, and Newtonsoft casts it to KolomSoort without rejecting
        /// undefined values.
        /// </summary>
        [JsonProperty("SoortKolom")]
        public KolomSoort SoortKolom { get; set; } // Integer.  De soort van de kolom
        [JsonProperty("IsGeblokkeerd")]
        public bool IsGeblokkeerd { get; set; } // Boolean.  Cijfer is geblokkeerd
        [JsonProperty("Kolomkop")]
        public string Kolomkop { get; set; } // String.  De kolomkop van het gerelateerde cijfer
        [JsonProperty("IsVoldoende")]
        public bool IsVoldoende { get; set; } // Boolean.  Het cijfer is een voldoende
    }
}
