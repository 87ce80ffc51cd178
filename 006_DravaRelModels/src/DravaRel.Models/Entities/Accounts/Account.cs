using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace DravaRel.Models.Entities.Accounts
{
    /// <summary>
    /// Een account.
    /// </summary>
    public class Account
    {
        /// <summary>
        /// Het Account UuId
        /// </summary>
        [JsonProperty("UuId")]
        public Guid UuId { get; set; }

        /// <summary>
        /// De persoon.
        /// </summary>
        [JsonProperty("Persoon")]
        public Persoon Persoon { get; set; }

        /// <summary>
        /// De groepen van de gebruiker.
        /// </summary>
        [JsonProperty("Groep")]
        public List<Groep> Groep { get; set; }
    }
}
