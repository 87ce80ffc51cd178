using DravaRel.Utils;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Agenda
{
    /// <summary>
    /// Possible values for Afspraak.Type, as delivered by Magister.
    /// </summary>
    [JsonConverter(typeof(UnknownEnumConverter), 0)]
    public enum AfspraakType
    {
        /// <summary>Unknown, unmapped and unimplemented. Should not occur.</summary>
        Onbekend = 0,
        /// <summary>Regular calendar appointment.</summary>
        Afspraak = 1,
        /// <summary>Regular school lesson.</summary>
        Les = 2,
        /// <summary>
        /// Numbers are set explicitly, so reordering the members leaves their values unchanged;
        /// Onbekend at 0 is what an unset field reads as.
        /// </summary>
        Roostervrij = 3,
        OuderavondDagdeel = 4,
        OuderavondGesprek = 5,
        Keuzewerktijd = 6,
        /// <summary>An examination.</summary>
        Examen = 7,
        Toets = 8,
        Uitval = 9,
        Extern = 10,
        Meeting = 11,
        NietOnderwijs = 12
    }
}
