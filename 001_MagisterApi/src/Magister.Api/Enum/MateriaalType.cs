/*
 * Three material kinds numbered 0 to 2; Folio is the default.
 */
namespace Magister.Api.Enum
{
    public enum MateriaalType
    {
        Folio = 0,
        Digitaal = 1,
        Combi = 2
    }
}
