/*
 * Options run from 0 to 3, and the converter is given 0. Nee is a second name for Geen (0).
 */
using DravaRel.Utils;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Cijfers
{
    [JsonConverter(typeof(UnknownEnumConverter), 0)]
    public enum KolomDeelcijferOptie
    {
        Geen = 0,
        HerkansingHoogste = 1,
        HerkansingLaatste = 2,
        Docent = 3,
        Nee = Geen
    }
}
