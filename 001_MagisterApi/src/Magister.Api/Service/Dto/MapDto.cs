using System.Collections.Generic;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    /// <summary>
    /// Een map als object voor dataoverdracht
    /// </summary>
    public class MapDto
    {
        /// <summary>
        /// Het id
        /// </summary>
        [JsonProperty("Id")]
        public int Id { get; set; }

        /// <summary>
        /// De naam van de map
        /// </summary>
        [JsonProperty("Naam")]
        public string Naam { get; set; }

        /// <summary>
        /// Het aantal ongelezen berichten in de map
        /// </summary>
        [JsonProperty("OngelezenBerichten")]
        public int OngelezenBerichten { get; set; }

        /// <summary>
        /// Het ID van de map boven deze map
        /// </summary>
        [JsonProperty("ParentId")]
        public int ParentId { get; set; }

        /// <summary>
        /// De Uri van de te gebruiken berichten-service
        /// </summary>
        [JsonIgnore]
        public object BerichtenUri { get; set; }

        /// <summary>
        /// Een lijst met kindmappen
        /// </summary>
        [JsonIgnore]
        public List<MapDto> Children { get; set; }

        /// <summary>
        /// Therwijl de class wordt opgebouwd kunnen eigenschappen worden ingevuld op basis van deze informatie
        /// </summary>
        [JsonIgnore]
        public int Level { get; set; }

        /// <summary>
        /// Geeft aan of deze map kindmappen heeft
        /// </summary>
        [JsonIgnore]
        public bool HasChildren { get; set; }

        /// <summary>
        /// Bepaalt hoeveel ruimte moet komen tussen het randje van het scherm en de eerste map, het getal 20 kan worden gewijzigd indien dit niet een goede waarde is
        /// </summary>
        [JsonIgnore]
        public int MapPadding => 20 * Level;

        /// <summary>
        /// Geeft aan of een map in de mappen-client moet worden gemarkeerd met het ongelezen berichten-bolletje
        /// </summary>
        [JsonIgnore]
        public bool HasOngelezenBerichten => OngelezenBerichten > 0;
    }
}
