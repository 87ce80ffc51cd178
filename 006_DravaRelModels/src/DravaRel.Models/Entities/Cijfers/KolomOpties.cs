/*
 * Each option has a camel-case string set by EnumMember, and apart from Geen (0) the values are
 * single bits from 1 to 512. The enum has no JsonConverter attribute of its own, so how these
 * strings are used depends on the serializer settings.
 */
using System.Runtime.Serialization;

namespace DravaRel.Models.Entities.Cijfers
{
    public enum KolomOpties
    {
        [EnumMember(Value = "geen")]
        Geen = 0,
        [EnumMember(Value = "geblokkeerd")]
        Geblokkeerd = 1,
        /// <summary>
        /// PTA's string is "pTA", keeping the lower-case first letter that the other strings use.
        /// </summary>
        [EnumMember(Value = "pTA")]
        PTA = 2,
        [EnumMember(Value = "werkinformatieOmschrijvingAanpassen")]
        WerkinformatieOmschrijvingAanpassen = 4,
        [EnumMember(Value = "werkinformatieWeegfactorAanpassen")]
        WerkinformatieWeegfactorAanpassen = 8,
        [EnumMember(Value = "werkinformatieKolomkopAanpassen")]
        WerkinformatieKolomkopAanpassen = 16,
        [EnumMember(Value = "invoerenInBerekendeKolomMogelijk")]
        InvoerenInBerekendeKolomMogelijk = 32,
        [EnumMember(Value = "tekstInvoeren")]
        TekstInvoeren = 64,
        [EnumMember(Value = "werkinformatieAfnamedatumAanpassen")]
        WerkinformatieAfnamedatumAanpassen = 128,
        [EnumMember(Value = "magGekoppeldAanOpdracht")]
        MagGekoppeldAanOpdracht = 256,
        [EnumMember(Value = "geenToetskolom")]
        GeenToetskolom = 512
    }
}
