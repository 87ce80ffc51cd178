/*
 * Signature data read from JSON; Newtonsoft can fill the internal setters because each property
 * carries JsonProperty.
 */
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Berichten
{
    public class Handtekening
    {
        [JsonProperty(PropertyName = "handtekening")]
        public string Tekst { get; internal set; }

        [JsonProperty(PropertyName = "heeftStandaardOndertekening")]
        public bool HeeftStandaardOndertekening { get; internal set; }
    }
}
