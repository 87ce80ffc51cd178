using DravaRel.Utils;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Agenda
{
    /// <summary>
    /// The type of person or group involved in an appointment, as delivered by Magister
    /// </summary>
    [JsonConverter(typeof(UnknownEnumConverter), 0)]
    public enum DeelnameType
    {
        /// <summary>Unknown, unmapped and unimplemented. Should not occur.</summary>
        Onbekend = 0,
        /// <summary>Leerling</summary>
        Leerling = 1,
        /// <summary>Medewerker</summary>
        Medewerker = 2,
        /// <summary>Group</summary>
        Groep = 3,
        /// <summary>Study</summary>
        Studie = 4,
        /// <summary>Administrative organisational unit</summary>
        AdministratieveEenheid = 5,
        /// <summary>
        /// Docent is 6, a separate value from Medewerker at 2, so a check for one never matches the
        /// other.
        /// </summary>
        Docent = 6,
        Lokaal = 7,
        Vak = 8,
        NietDoorgegaan = 9
    }
}
