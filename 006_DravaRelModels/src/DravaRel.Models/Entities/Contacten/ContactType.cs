/*
 * Persoon is 1 and Groep is 2; no member is 0, which is the default value.
 */
namespace DravaRel.Models.Entities.Contacten
{
    public enum ContactType
    {
        Persoon = 1,
        Groep = 2
    }
}
