/*
 * A PersoonDto extended with a ZichtbaarVoorOuder flag read from the key of the same name.
 */
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    public class KindDto : PersoonDto
    {
        [JsonProperty("ZichtbaarVoorOuder")]
        public bool ZichtbaarVoorOuder { get; set; }
    }
}
