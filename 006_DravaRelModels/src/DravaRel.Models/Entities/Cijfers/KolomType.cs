/*
 * Column types have explicit, gap-free values from 0 to 17 and no aliases. The converter gets 0,
 * which is the value of Unknown.
 */
using DravaRel.Utils;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Cijfers
{
    [JsonConverter(typeof(UnknownEnumConverter), 0)]
    public enum KolomType
    {
        Unknown = 0,
        Cijfer = 1,
        Gemiddelde = 2,
        Maximum = 3,
        Formule = 4,
        Minimum = 5,
        Som = 6,
        Tel = 7,
        Cevo = 8,
        VrijeTekst = 9,
        CevoCPE = 10,
        CevoCIE = 11,
        Weegfactor = 12,
        Eindcijfer = 13,
        Tekortpunten = 14,
        BoomTop = 15,
        VakVoorwaarde = 16,
        Artikel = 17
    }
}
