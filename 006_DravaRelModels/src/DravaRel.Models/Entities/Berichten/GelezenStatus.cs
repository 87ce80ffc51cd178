/*
 * Read-state choice: Alle is 0 and therefore the default, then Ongelezen is 1 and Gelezen is 2.
 */
namespace DravaRel.Models.Entities.Berichten
{
    public enum GelezenStatus
    {
        Alle,
        Ongelezen,
        Gelezen
    }
}
