/*
 * Three license states, numbered 0 to 2; default(DigitaleLicentieStatus) is Actief.
 */
namespace Magister.Api.Enum
{
    public enum DigitaleLicentieStatus
    {
        Actief = 0,
        Geblokkeerd = 1,
        Verwijderd = 2
    }
}
