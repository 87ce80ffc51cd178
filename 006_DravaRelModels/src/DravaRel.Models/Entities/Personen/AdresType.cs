using DravaRel.Utils;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Personen
{
    /// <summary>
    /// Numbers are explicit. 0 stays Onbekend, the value given to the converter.
    /// </summary>
    [JsonConverter(typeof(UnknownEnumConverter), 0)]
    public enum AdresType
    {
        /// <summary>
        /// An unknown adres type. (Entities.Personen.Adres.Type == "")
        /// </summary>
        Onbekend = 0,
        Woon = 1,
        Post = 2,
        Bezoek = 3
    }
}
