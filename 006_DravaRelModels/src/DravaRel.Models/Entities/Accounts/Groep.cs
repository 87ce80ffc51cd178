using Newtonsoft.Json;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace DravaRel.Models.Entities.Accounts
{
    /// <summary>
    /// Privileges starts as an empty list, so a group deserialized without a Privileges field still
    /// gives an empty sequence.
    /// </summary>
    public class Groep
    {
        /// <summary>
        /// De naam van de groep.
        /// </summary>
        [JsonProperty("Naam")]
        public string Naam { get; internal set; }

        /// <summary>
        /// De privileges van de groep.
        /// </summary>
        [JsonProperty("Privileges")]
        public List<Privilege> Privileges { get; internal set; } = new List<Privilege>();
    }
}
