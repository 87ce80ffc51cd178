/*
 * Newtonsoft's StringEnumConverter writes and reads these values by their EnumMember strings, so
 * Proefwerk becomes "proefwerk". Proefwerk is also 0, which makes it the default value.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DravaRel.Models.Entities.Cijfers
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ToetsType
    {
        [EnumMember(Value = "proefwerk")]
        Proefwerk,
        [EnumMember(Value = "mondelingeOverhoring")]
        MondelingeOverhoring,
        [EnumMember(Value = "schriftelijkeOverhoring")]
        SchriftelijkeOverhoring,
        [EnumMember(Value = "tentamen")]
        Tentamen
    }
}
