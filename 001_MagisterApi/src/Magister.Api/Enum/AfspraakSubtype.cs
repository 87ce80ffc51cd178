/*
 * Appointment subtypes; Gewoon shares the value 1 with Nvt, so both names compare equal.
 */
namespace Magister.Api.Enum
{
    public enum AfspraakSubtype
    {
        Onbekend = 0,
        Nvt = 1,
        Schriftelijk = 2,
        Digitaal = 3,
        Oefen = 4,
        Tentamen = 5,
        Gewoon = 1
    }
}
