using Magister.Api.Enum;
using Magister.Api.Model;
using DravaRel.Utils.Helpers;
using Xamarin.Forms;



namespace Magister.UI.Extension
{
    /// <summary>
    /// Picks the colours used to mark an appointment in the UI by its completion, object state and
    /// display state.
    /// </summary>
    public static class AfspraakExtensions
    {
        /// <summary>
        /// Converts the status whether this appointment has been completed to a state of a ui element
        /// </summary>
        public static Color GetAfgerondColor(this Afspraak afspraak)
        {
            // Completed appointments get the darker success colour; all others keep the default
            // primary colour.
            return afspraak.Afgerond ? Colors.SuccessDarker : Colors.PrimaryDefault;
        }

        /// <summary>
        /// Converts the object state to a state of a ui element
        /// </summary>
        public static Color GetObjectStateToColor(this Afspraak afspraak)
        {
            switch (afspraak.AfspraakObjectState)
            {
                case ObjectState.Deleted:
                    return Colors.DangerDefault;
                // Edited and Dirty share one colour; only Deleted stands out, and any other state
                // shows no colour.
                case ObjectState.Edited:
                    return Colors.PrimaryDefault;
                case ObjectState.Dirty:
                    return Colors.PrimaryDefault;
                default:
                    return Colors.Transparent;
            }
        }
        
        public static Color GetDisplayStateToColor(this Afspraak afspraak)
        {
            // DisplayState is a separate enum from ObjectState, so an appointment can be Deleted
            // in one and not in the other.
            switch (afspraak.DisplayState)
            {
                case DisplayState.Selected:
                    return Colors.PrimaryLighter;
                case DisplayState.Deleted:
                    return Colors.DangerLighter;
                default:
                    return Colors.White;
            }
        }
    }
}
