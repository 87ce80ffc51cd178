using DravaRel.Utils;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Agenda
{
    /// <summary>
    /// Known types of homework, as delivered by magister.
    /// </summary>
    [JsonConverter(typeof(UnknownEnumConverter), 0)]
    public enum TaakType
    {
        Onbekend = 0,
        Huiswerk = 1,
        Proefwerk = 2,
        Tentamen = 3,
        SchriftelijkeOverhoring = 4,
        MondelingeOverhoring = 5,
        Anders = 6,
        /// <summary>
        /// H and AT equal Huiswerk and Anders; they add no new values.
        /// </summary>
        H = Huiswerk,
        AT = Anders
    }
}
