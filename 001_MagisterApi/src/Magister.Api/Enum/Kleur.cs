/*
 * Seventeen members numbered 0 to 16, with no gaps or aliases, so default(Kleur) is Blauw. C#
 * still accepts an int outside 0..16 that is cast to Kleur, but such a value matches no name.
 */
namespace Magister.Api.Enum
{
    public enum Kleur
    {
        Blauw = 0,
        Geel = 1,
        Groen = 2,
        Rood = 3,
        Paars = 4,
        Cyan = 5,
        Donkeroranje = 6,
        Magenta = 7,
        Blauwemist = 8,
        Paarsemint = 9,
        Lichtoranje = 10,
        Citroengeel = 11,
        Appel = 12,
        Groenblauw = 13,
        Rodekalk = 14,
        Zilver = 15,
        White = 16
    }
}
