using System;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    /// <summary>
    /// Informatie over de server waar deze client mee verbonden is
    /// </summary>
    public class VersieDto
    {
        /// <summary>
        /// De versie van de API van de server waar deze client mee verbonden is
        /// </summary>
        [JsonProperty("ApiVersie")]
        public string Api { get; set; }
        /// <summary>
        /// De versie Core van de server waar deze client mee verbonden is
        /// </summary>
        [JsonProperty("CoreVersie")]
        public string Core { get; set; }
        /// <summary>
        /// De versie van het databaseprotocol van de server waar deze client mee verbonden is
        /// </summary>
        [JsonProperty("DatabaseVersie")]
        public string Database { get; set; }
        /// <summary>
        /// De versie die de server heeft als geheel
        /// </summary>
        [JsonProperty("ProductVersie")]
        public string Product { get; set; }
        /// <summary>
        /// De datum waarop de server version is uitgebracht
        /// </summary>
        [JsonProperty("ReleaseDatum")]
        public DateTime ReleaseDatum { get; set; }
    }
}
