/*
 * Access levels run in order from None (0) to All (5), and the converter is given 0. The later
 * names are second names for these levels, so RW, Write, Edit and Modify all equal Update (3).
 */
using DravaRel.Utils;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Accounts
{
    [JsonConverter(typeof(UnknownEnumConverter), 0)]
    public enum AccessType
    {
        None,
        Read,
        Create,
        Update,
        Delete,
        All,
        Inzien = Read,
        Insert = Create,
        Updaten = Update,
        WriteOnly = Update,
        Creeren = Create,
        Leesbewerking = Read,
        RO = Read,
        Edit = Update,
        Modify = Update,
        MuteerbaarRecht = Update,
        RW = Update,
        Write = Update
    }
}
