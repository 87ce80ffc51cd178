using DravaRel.Utils;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Agenda
{
    /// <summary>
    /// Possible values for Afspraak.HerhalingsStatus, as deliverd by Magister.
    /// </summary>
    [JsonConverter(typeof(UnknownEnumConverter), 0)]
    public enum HerhaalStatus
    {
        /// <summary>Not a repetition nor a modification.</summary>
        Geen = 0,
        /// <summary>Repetition.</summary>
        Herhaling = 1,
        /// <summary>Appointment has been modified.</summary>
        Gewijzigd = 2,
        /// <summary>
        /// GeenHerhaalafspraak equals Geen, so both names mean no repetition and compare equal.
        /// </summary>
        GeenHerhaalafspraak = Geen
    }
}
