/*
 * Read into ToestemmingDto.ControleDto; its two JSON keys differ in case, moetInvullen and Reden.
 */
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto.Toestemmingen
{
    internal class ToestemmingControleDto
    {
        [JsonProperty("moetInvullen")]
        public bool MoetInvullen { get; set; }
        [JsonProperty("Reden")]
        public string Reden { get; set; }
    }
}
