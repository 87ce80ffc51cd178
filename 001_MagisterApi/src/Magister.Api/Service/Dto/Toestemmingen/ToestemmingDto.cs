using Newtonsoft.Json;

namespace Magister.Api.Service.Dto.Toestemmingen
{
    /// <summary>
    /// Object voor dataoverdracht rond een toestemming
    /// </summary>
    internal class ToestemmingDto
    {
        /// <summary>
        /// Het ID van de leerling
        /// </summary>
        [JsonProperty("persoonId")]
        public int IdPersoonLeerling { get; set; }

        /// <summary>
        /// Bepaalt of deze toestemming correct moet worden ingevult, of dat er nog vragen bijstaan
        /// </summary>
        [JsonProperty("Enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// de informatie rond deze toestemming
        /// </summary>
        [JsonProperty("Controle")]
        public ToestemmingControleDto ControleDto { get; set; }

        /// <summary>
        /// Holds the link for loading questions with their answers and the link for saving answers.
        /// The JSON names of both are set in ToestemmingLinksDto.
        /// </summary>
        [JsonProperty("Links")]
        public ToestemmingLinksDto Links { get; set; }
    }
}
