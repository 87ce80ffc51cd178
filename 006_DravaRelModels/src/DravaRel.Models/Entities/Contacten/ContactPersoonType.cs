/*
 * Person contact kinds: Onbekend is 0 and the default, Leerling is 1 and Medewerker is 2.
 */
namespace DravaRel.Models.Entities.Contacten
{
    public enum ContactPersoonType
    {
        Onbekend = 0,

        Leerling = 1,
        Medewerker = 2
    }
}
