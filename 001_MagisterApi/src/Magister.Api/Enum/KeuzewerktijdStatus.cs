/*
 * Four statuses numbered 0 to 3; default(KeuzewerktijdStatus) is NietIngeschreven.
 */
namespace Magister.Api.Enum
{
    public enum KeuzewerktijdStatus
    {
        NietIngeschreven = 0,
        Ingeschreven = 1,
        VerplichtIngeschreven = 2,
        VOLZET = 3
    }
}
