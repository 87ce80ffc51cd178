/*
 * JSON account payload with a UUID and a person. The "Groep" key binds into Roles as a list of
 * Groep entities.
 */
using System;
using System.Collections.Generic;
using DravaRel.Models.Entities.Accounts;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    public class AccountDto
    {
        [JsonProperty("UuId")]
        public Guid UuId { get; set; }

        [JsonProperty("Persoon")]
        public PersoonDto Persoon { get; set; }

        [JsonProperty("Groep")]
        public List<Groep> Roles { get; set; }
    }
}
