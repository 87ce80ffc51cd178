/*
 * Column kinds numbered 0 to 21 with one alias, so every integer in that range has a name, and the
 * default is Onbekend.
 */
namespace Magister.Api.Enum
{
    public enum KolomSoort
    {
        Onbekend = 0,
        Cijfers = 1,
        Gemiddelden = 2,
        Maxima = 3,
        Formule = 4,
        Minima = 5,
        Som = 6,
        Tel = 7,
        Cevo = 8,
        Tekst = 9,
        CevoKolCPE = 10,
        CevoKolCIE = 11,
        Weegfactor = 12,
        Eindcijfer = 13,
        TekortPunten = 14,
        /// <summary>
        /// Alias of Gemiddelden (2). Parsing either name gives the same value, and ToString of 2
        /// may return either name.
        /// </summary>
        NormaalGemiddelde = 2,
        GewogenPeriode = 15,
        GewogenSchoolJaar = 16,
        GewogenTijdvak = 17,
        NormaalMateriaalGemiddelde = 18,
        GewogenMateriaalPeriode = 19,
        GewogenMateriaalSchooljaar = 20,
        GewogenMateriaalTijdvak = 21
    }
}
