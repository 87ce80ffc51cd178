using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    /// <summary>
    /// The JSON key "oudersMogenGegevensZien" differs from the property name, so renaming the
    /// property does not change the wire format.
    /// </summary>
    public class OuderAutorisatieDto
    {
        /// <summary>
        /// Gezagsdragers mogen (standaard) gegevens van het kind inzien
        /// </summary>
        [JsonProperty("oudersMogenGegevensZien")]
        public bool OudersMogenGegevensInzien { get; set; }
    }
}
