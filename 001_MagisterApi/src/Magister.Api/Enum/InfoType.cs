/*
 * Info kinds with aliases: Default and Normaal equal None, HtmlIncluded equals Huiswerk, Repetitie
 * equals Proefwerk, Toets equals SchriftelijkeOverhoring, and Mondeling equals
 * MondelingeOverhoring.
 */
namespace Magister.Api.Enum
{
    public enum InfoType
    {
        None = 0,
        Huiswerk = 1,
        Proefwerk = 2,
        Tentamen = 3,
        SchriftelijkeOverhoring = 4,
        MondelingeOverhoring = 5,
        Informatie = 6,
        Aantekening = 7,
        Default = 0,
        Normaal = 0,
        HtmlIncluded = 1,
        Repetitie = 2,
        Toets = 4,
        Mondeling = 5
    }
}
