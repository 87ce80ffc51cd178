/*
 * Contact kinds with gaps in the numbering: the values 4, 5 and 7 have no name.
 */
namespace Magister.Api.Enum
{
    public enum ContactType
    {
        Onbekend = 0,
        Groep = 1,
        Studie = 2,
        Persoon = 3,
        Locatie = 6,
        Project = 8
    }
}
