/*
 * Module kinds 0 to 6; Opdrachtcentrum has the same value as Opdracht (2), and ProtectedRead has
 * the same value as Map (5).
 */
namespace Magister.Api.Enum
{
    public enum ModuleSoort
    {
        Onbekend = 0,
        Bijlage = 1,
        Opdracht = 2,
        Scorm = 3,
        DTDL = 4,
        Map = 5,
        Opdrachtcentrum = 2,
        ProtectedRead = 5,
        SWF = 6
    }
}
