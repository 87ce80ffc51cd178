using System;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    /// <summary>
    /// This overlaps CijferExtraInfoDto, but the keys differ in casing ("KolomKopnaam",
    /// "WerkinformatieDatumIngevoerd") and Weging is a double.
    /// </summary>
    public class CijferKolomInfo
    {
        [JsonProperty("KolomSoortKolom")]
        public int Soort { get; set; } // Integer.  De soort kolom
        [JsonProperty("KolomNaam")] 
        public string Naam { get; set; } // String.  De naam
        [JsonProperty("KolomKopnaam")]
        public string Kop { get; set; } // String.  De kolomkop
        [JsonProperty("KolomNiveau")] 
        public string Niveau { get; set; } // String.  Het niveau
        [JsonProperty("KolomOmschrijving")] 
        public string Omschrijving { get; set; } // String.  De omschrijving
        /// <summary>
        /// Held as double, so weights such as 0.1 are approximate. Sums of weights can drift
        /// slightly from whole numbers.
        /// </summary>
        [JsonProperty("Weging")]
        public double Weging { get; set; } // Decimal.  De weging
        [JsonProperty("WerkinformatieDatumIngevoerd")] 
        public DateTime? WerkinformatieDatumIngevoerd { get; set; } // DateTime.  De datum waarop de werkinformatie is ingevoerd
        [JsonProperty("WerkInformatieOmschrijving")] 
        public string WerkInformatieOmschrijving { get; set; } // String.  De werkinformatie omschrijving
    }
}
