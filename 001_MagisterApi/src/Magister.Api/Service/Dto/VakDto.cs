using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    /// <summary>
    /// Een vak als object voor dataoverdracht
    /// </summary>
    public class VakDto
    {
        /// <summary>
        /// Het Id van het vak
        /// </summary>
        [JsonProperty("Id")]
        public int Id { get; set; }

        /// <summary>
        /// De volledige naam van het vak
        /// </summary>
        [JsonProperty("Naam")]
        public string Naam { get; set; }

        /// <summary>
        /// De code van het vak
        /// </summary>
        [JsonProperty("Vakcode")]
        public string Code { get; set; }

        /// <summary>
        /// De uri van de licentie, indien aanwezig
        /// </summary>
        [JsonProperty("LicentieUrl")]
        public string LicentieUrl { get; set; }

        /// <summary>
        /// De afkorting van het vak
        /// </summary>
        [JsonProperty("Afkorting")]
        public string Afkorting { get; set; }

        /// <summary>
        /// De omschrijving van het vak, bijvoorbeeld: Wiskunde
        /// </summary>
        [JsonProperty("Omschrijving")]
        public string Omschrijving { get; set; }

        /// <summary>
        /// De volgorde van het vak
        /// </summary>
        [JsonProperty("Volgnr")]
        public int Volgnr { get; set; }
    }
}
