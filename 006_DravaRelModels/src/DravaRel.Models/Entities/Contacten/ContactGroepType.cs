/*
 * Group contact kinds: Onbekend is 0 and the default, Klas is 1 and Lesgroep is 2.
 */
namespace DravaRel.Models.Entities.Contacten
{
    public enum ContactGroepType
    {
        Onbekend = 0,

        Klas = 1,
        Lesgroep = 2
    }
}
