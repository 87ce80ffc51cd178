/*
 * Message kinds that use only the six values 0 to 5, with many aliases. For example, Add, INSERT
 * and New all equal 1, and Merge equals Refresh (5).
 */
namespace Magister.Api.Enum
{
    public enum MessageType
    {
        ObjectStateChanged = 0,
        Add = 1,
        Remove = 2,
        Update = 3,
        Replace = 4,
        Refresh = 5,
        ProviderObjectStateChanged = 0,
        TimeOut = 0,
        INSERT = 1,
        New = 1,
        Delete = 2,
        BerichtMapVerwijderd = 2,
        UPDATE = 3,
        Edit = 3,
        AppointmentUpdate = 3,
        OuderPersoonlijkeGegevens = 3,
        PersoonlijkeGegevensUpdated = 3,
        REPLACE = 4,
        AppointmentReplaced = 4,
        Merge = 5,
        /// <summary>
        /// MapGeselecteerd and MessageDropped equal Update (3), so a switch cannot give them case
        /// labels separate from Update, Edit and the other names that equal 3.
        /// </summary>
        MapGeselecteerd = 3,
        MessageDropped = 3
    }
}
