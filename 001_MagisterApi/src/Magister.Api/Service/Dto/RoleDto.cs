using System.Collections.Generic;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    public class RoleDto
    {
        /// <summary>
        /// De naam van de rol
        /// </summary>
        [JsonProperty("Naam")]
        public string Naam { get; set; }

        /// <summary>
        /// Each privilege carries its own list of access types.
        /// </summary>
        [JsonProperty("Privileges")]
        public List<PrivilegeDto> Privileges { get; set; }
    }
}
