using DravaRel.Utils;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Agenda
{
    /// <summary>
    /// A list of AfspraakSubtypes as deliverd by Magister.
    /// </summary>
    [JsonConverter(typeof(UnknownEnumConverter), 0)]
    public enum AfspraakSubtype
    {
        /// <summary>
        /// Not known, specified, or implemented.
        /// </summary>
        Onbekend = 0,
        Nvt = 1,
        Schriftelijk = 2,
        Digitaal = 3,
        Oefen = 4,
        Tentamen = 5,
        /// <summary>
        /// Aliases share values, so OefenExamen equals Oefen and ProefOfVoorexamen equals Tentamen
        /// in every comparison and switch.
        /// </summary>
        OefenExamen = Oefen,
        ProefOfVoorexamen = Tentamen
    }
}
