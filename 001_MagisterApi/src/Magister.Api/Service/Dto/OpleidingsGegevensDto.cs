using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    /// <summary>
    /// Het object voor dataoverdracht van OpleidingsGegevens
    /// </summary>
    public class OpleidingsGegevensDto
    {
        /// <summary>
        /// het Stamnummer
        /// </summary>
        [JsonProperty("StamNr")]
        public string Stamnummer { get; set; }

        /// <summary>
        /// het Examennummer
        /// </summary>
        [JsonProperty("ExamenNr")]
        public string Examennummer { get; set; }

        /// <summary>
        /// De klasOmschrijving
        /// </summary>
        [JsonProperty("Klas")]
        public string KlasOmschrijving { get; set; }

        /// <summary>
        /// De studieOmschrijving
        /// </summary>
        [JsonProperty("Studie")]
        public string StudieOmschrijving { get; set; }

        /// <summary>
        /// de profielnaam
        /// </summary>
        [JsonProperty("Profielen")]
        public string ProfielOmschrijving { get; set; }
    }
}
