/*
 * Two units, Dag (0) and Week (1); Dag is the default.
 */
namespace Magister.Api.Helper
{
    public enum TijdEenheid
    {
        Dag = 0,

        Week = 1
    }
}
