/*
 * One period with its choices in Keuzes and a MagInschrijven flag. Keuzes stays null when its key
 * is missing.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    public class KeuzewerktijdDto
    {
        [JsonProperty("Begin")]
        public DateTime Begin { get; set; }
        [JsonProperty("Einde")]
        public DateTime Einde { get; set; }
        [JsonProperty("Keuzes")]
        public List<KeuzewerktijdKeuzeDto> Keuzes { get; set; }
        [JsonProperty("MagInschrijven")]
        public bool MagInschrijven { get; set; }
    }
}
