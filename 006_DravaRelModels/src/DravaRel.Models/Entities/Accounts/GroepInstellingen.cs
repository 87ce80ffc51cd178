using Newtonsoft.Json;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace DravaRel.Models.Entities.Accounts
{
    /// <summary>
    /// Instellingen op groepsniveau van persoon.
    /// </summary>
    public class GroepInstellingen
    {
        /// <summary>
        /// HasInstelling matches this against Rol names ignoring case, while the keys of
        /// Instellingen must equal the setting's JSON name exactly.
        /// </summary>
        [JsonProperty("rol")]
        public string Rol { get;internal set; }

        /// <summary>
        /// De instellingen.
        /// </summary>
        [JsonProperty("instellingen")]
        public IDictionary<string, bool> Instellingen { get; internal set; } = new Dictionary<string, bool>();
    }
}
