/*
 * Contact detail kinds: Onbekend is 0 and the default, Telefoonnummer is 1 and Emailadres is 2.
 */
namespace DravaRel.Models.Entities.Personen
{
    public enum ContactgegevenType
    {
        Onbekend = 0,
        Telefoonnummer = 1,
        Emailadres = 2
    }
}
