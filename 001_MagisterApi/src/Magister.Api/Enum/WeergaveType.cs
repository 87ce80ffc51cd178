/*
 * Five values, 0 to 4; Onbekend is the default.
 */
namespace Magister.Api.Enum
{
    public enum WeergaveType
    {
        Onbekend = 0,
        Vrij = 1,
        VoorlopigBezet = 2,
        Bezet = 3,
        NietAanwezig = 4
    }
}
