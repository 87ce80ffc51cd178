using Magister.Api.Service.Dto.Common;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto.Toestemmingen
{
    /// <summary>
    /// The two links used for reading answers and for saving them.
    /// </summary>
    public class ToestemmingLinksDto
    {
        /// <summary>
        /// Het uri waar vragen met eventuele antwoorden te vinden zijn
        /// </summary>
        [JsonProperty("antwoorden")]
        public LinkDto AntwoordenLink { get; set; }

        /// <summary>
        /// Het uri waar antwoorden naar kunnen worden gelinkt
        /// </summary>
        [JsonProperty("antwoordenOpslaan")]
        public LinkDto AntwoordenOpslaanLink { get; set; }
    }
}
