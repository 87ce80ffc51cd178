/*
 * Values are explicit and skip 5 and 6, so KlasDocent is 7. UserAccount matches roles to group
 * names by member name.
 */
using DravaRel.Utils;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Accounts
{
    /// <summary>
    /// Fetched from GET groepen/
    /// </summary>
    [JsonConverter(typeof(UnknownEnumConverter), 0)]
    public enum Rol
    {
        Unknown = 0,
        Leerling = 1,
        Ouder = 2,
        Docent = 3,
        Mentor = 4,
        KlasDocent = 7
    }
}
