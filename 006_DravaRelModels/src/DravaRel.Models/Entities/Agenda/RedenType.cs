/*
 * Reason types are numbered 0 to 15 explicitly and converted by RedenTypeEnumConverter with
 * argument 0 (Onbekend). The last six members are second names for earlier values; for example,
 * Afwezig equals Absent (1) and Ziekte equals Ziek (6), so ToString on such a value may return
 * either name.
 */
using DravaRel.Models.Helpers;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Agenda
{
    /// <summary>
    /// Possible values for ReasonType, as delivered by Magister.
    /// </summary>
    [JsonConverter(typeof(RedenTypeEnumConverter), 0)]
    public enum RedenType
    {
        /// <summary>Unknown, unmapped and unimplemented. Should not occur.</summary>
        Onbekend = 0,
        Absent = 1,
        Vrijstelling = 2,
        TeLaat = 3,
        HuiswerkVergeten = 4,
        MateriaalVergeten = 5,
        Ziek = 6,
        Uitgestuurd = 7,
        Present = 8,
        ZelfAanwezig = 9,
        LaatZien = 10,
        Briefje = 11,
        Afwachten = 12,
        Bezuinigd = 13,
        Herstelactie = 14,
        Klantenservice = 15,
        Aanwezig = Present,
        Afwezig = Absent,
        Te_Laat = TeLaat,
        Huiswerk = HuiswerkVergeten,
        Materialen = MateriaalVergeten,
        Ziekte = Ziek
    }
}
