using System;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    /// <summary>
    /// Een school als data-overdrachtobject
    /// </summary>
    public class SchoolDto
    {
        /// <summary>
        /// Een unieke identificatie voor de school
        /// </summary>
        [JsonProperty("Id")]
        public Guid Id { get; set; }

        /// <summary>
        /// De naam die de school heeft
        /// </summary>
        [JsonProperty("Name")]
        public string Naam { get; set; }

        /// <summary>
        /// De url waarop de school is te vinden
        /// </summary>
        [JsonProperty("Url")]
        public string HostName { get; set; }
    }
}
