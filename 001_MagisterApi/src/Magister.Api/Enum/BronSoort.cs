/*
 * Source kinds; Directory has the same value as Map (0), and Bijlage has the same value as Bestand
 * (1), so each pair is interchangeable.
 */
namespace Magister.Api.Enum
{
    public enum BronSoort
    {
        Map = 0,
        Bestand = 1,
        Html = 2,
        Url = 3,
        Scorm = 4,
        DigitaalLesmateriaal = 5,
        ScormMetWachtwoord = 6,
        Noordhoff = 7,
        Directory = 0,
        Bijlage = 1
    }
}
