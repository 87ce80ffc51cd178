/*
 * Three standard folders with fixed numeric values 1 to 3.
 */
namespace Magister.Core.ViewModels.Base
{
    public enum StandaardMap
    {
        Postvak_IN = 1,
        Postvak_UIT = 2,
        Prullenbak = 3
    }
}
