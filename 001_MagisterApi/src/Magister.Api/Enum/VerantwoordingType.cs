/*
 * Values 0 to 8, each with a name. Every value from 1 to 4 and from 6 to 8 has two further
 * aliases; for example, ZI and ZiekIngemeld equal Ziek (3). Present (5) and None (0) have no
 * alias.
 */
namespace Magister.Api.Enum
{
    public enum VerantwoordingType
    {
        None = 0,
        Absent = 1,
        Telaat = 2,
        Ziek = 3,
        Uitgestuurd = 4,
        Present = 5,
        Vrijstelling = 6,
        MateriaalVergeten = 7,
        HuiswerkVergeten = 8,
        AB = 1,
        AfmeldenBijleerbedrijf = 1,
        TL = 2,
        TelaatNaAfspraakBuiten = 2,
        ZI = 3,
        ZiekIngemeld = 3,
        UI = 4,
        UitschrijvingsIntake = 4,
        VR = 6,
        VersnellingIntake = 6,
        MV = 7,
        MaatschappelijkeStage = 7,
        HV = 8,
        HuiswerkVerantwoorden = 8
    }
}
