/*
 * Message kinds: NietGespecificeerd is 0, then Bericht is 1 and Mededeling is 2.
 */
namespace DravaRel.Models.Entities.Berichten
{
    public enum BerichtSoort
    {
        NietGespecificeerd = 0,
        Bericht,
        Mededeling
    }
}
