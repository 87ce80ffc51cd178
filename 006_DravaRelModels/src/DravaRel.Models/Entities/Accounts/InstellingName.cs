/*
 * Setting keys for UserAccount.HasInstelling. Unknown is 0, which is the converter's argument, and
 * the alias below shares value 1.
 */
using System.Runtime.Serialization;
using DravaRel.Utils;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Accounts
{
    [JsonConverter(typeof(UnknownEnumConverter), 0)]
    public enum InstellingName
    {
        Unknown = 0,
        [EnumMember(Value = "overnemenVerantwoordingRegistraties")]
        OvernemenVerantwoordingRegistraties,
        RegistratiesOvernemenBijVerantwoorden = OvernemenVerantwoordingRegistraties
    }
}
