using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    /// <summary>
    /// Request body for creating a map. Its JSON names are lower-case, unlike those of MapDto.
    /// </summary>
    public class MapPostDto
    {
        /// <summary>
        /// De naam van de map
        /// </summary>
        [JsonProperty("naam")]
        public string Naam { get; set; }

        /// <summary>
        /// Het ID van de map boven deze map
        /// </summary>
        [JsonProperty("parentId")]
        public int ParentId { get; set; }

        /// <summary>
        /// Het ID van de huidige gebruiker
        /// </summary>
        [JsonProperty("persoonId")]
        public int PersoonId { get; set; }
    }
}
