using Magister.Api.Model.Toestemmingen;
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto.Toestemmingen
{
    /// <summary>
    /// The answer to one question, serialized with the keys "vraagId" and "toestemming".
    /// </summary>
    public class ToestemmingAntwoordDto
    {
        /// <param name="toestemmingVraag"></param>
        public ToestemmingAntwoordDto(ToestemmingVraag toestemmingVraag)
        {
            Id = toestemmingVraag.Id;
            // Only answered questions can be passed in. Value throws InvalidOperationException
            // while Toestemming is still null.
            Toestemming = toestemmingVraag.Toestemming.Value;
        }

        /// <summary>
        /// Het ID van deze vraag
        /// </summary>
        [JsonProperty("vraagId")]
        public int Id { get; set; }

        /// <summary>
        /// Het antwoord om te versturen naar de server
        /// </summary>
        [JsonProperty("toestemming")]
        public bool Toestemming { get; set; }
    }
}
