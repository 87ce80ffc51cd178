/*
 * Adds extra column details to a grade, including its weight as a decimal. The JSON key
 * WerkInformatieDatumIngevoerd fills WerkInformatieDatumInvoer.
 */
using System;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    public class CijferExtraInfoDto
    {
        /// <summary>
        /// The key KolomSoortKolom is read as a plain int here, whereas CijferKolomDto reads its
        /// column kind into the KolomSoort enum.
        /// </summary>
        [JsonProperty("KolomSoortKolom")]
        public int KolomSoort { get; set; }
        [JsonProperty("KolomNaam")]
        public string KolomNaam { get; set; }
        [JsonProperty("KolomKopNaam")]
        public string KolomKopNaam { get; set; }
        [JsonProperty("KolomNiveau")]
        public string KolomNiveau { get; set; }
        [JsonProperty("KolomOmschrijving")]
        public string KolomOmschrijving { get; set; }
        [JsonProperty("Weging")]
        public decimal Weging { get; set; }
        [JsonProperty("WerkInformatieDatumIngevoerd")]
        public DateTime? WerkInformatieDatumInvoer { get; set; }
        [JsonProperty("WerkInformatieOmschrijving")]
        public string WerkInformatieOmschrijving { get; set; }
    }
}
