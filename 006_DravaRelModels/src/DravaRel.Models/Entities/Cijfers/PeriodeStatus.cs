/*
 * Period filter: Alle is 0 and therefore the default; Actief is 1.
 */
namespace DravaRel.Models.Entities.Cijfers
{
    public enum PeriodeStatus
    {
        Alle,
        Actief
    }
}
