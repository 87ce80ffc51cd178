using Newtonsoft.Json;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace DravaRel.Models.Entities.Accounts
{
    /// <summary>
    /// Een privilege.
    /// </summary>
    public class Privilege
    {
        /// <summary>
        /// De naam van een privilege.
        /// </summary>
        [JsonProperty("Naam")]
        public PrivilegeName Naam { get; set; }

        /// <summary>
        /// All toegestande toegangsvormen.
        /// </summary>
        [JsonProperty("AccessType")]
        public List<AccessType> AccessType { get; set; }
    }
}
