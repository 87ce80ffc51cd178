using System.Collections.Generic;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    /// <summary>
    /// Een rol voor een gebruiker als object voor dataoverdracht
    /// </summary>
    public class PrivilegeDto
    {
        /// <summary>
        /// De naam van het privilege
        /// </summary>
        [JsonProperty("Naam")]
        public string Naam { get; set; }

        /// <summary>
        /// De typen autorisatie
        /// </summary>
        [JsonProperty("AccessType")]
        public List<AccessTypeDto> AccessType { get; set; }
    }
}
