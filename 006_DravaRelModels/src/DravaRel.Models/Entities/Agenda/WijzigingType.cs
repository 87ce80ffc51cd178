using DravaRel.Utils;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Agenda
{
    /// <summary>
    /// Types of appointment changes.
    /// </summary>
    [JsonConverter(typeof(UnknownEnumConverter), 0)]
    public enum WijzigingType
    {
        /// <summary>
        /// No change has been made to the appointment; its content is, presumably, the same as normally delivered.
        /// </summary>
        Geen = 0,
        /// <summary>
        /// Appointment is new.
        /// </summary>
        Nieuw = 1,
        /// <summary>
        /// Appointment has been changed beyond mere movement.
        /// </summary>
        Gewijzigd = 2,
        /// <summary>
        /// Appointment has merely moved.
        /// </summary>
        Verplaatst = 3,
        /// <summary>
        /// Appointment has been canceled.
        /// </summary>
        Vervallen = 4,
        /// <summary>
        /// These aliases share the underlying numbers. Ongewijzigd and Unchanged equal Geen, and
        /// Geannuleerd and Cancelled equal Vervallen, so two switch cases naming the same value
        /// will not compile.
        /// </summary>
        Ongewijzigd = Geen,
        Unchanged = Geen,
        Geannuleerd = Vervallen,
        Cancelled = Vervallen
    }
}
