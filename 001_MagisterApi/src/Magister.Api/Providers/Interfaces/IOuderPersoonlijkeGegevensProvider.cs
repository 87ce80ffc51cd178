/*
 * Declares personal data reads and writes for a person id. There are two write calls:
 * UpdateProfielGegegevens returns a plain Task, while UpdatePersoonlijkeGegevens returns a bool
 * outcome. The two Heeft...WijzigRecht checks take the active user account as an argument and
 * return their bool synchronously.
 */
using System.Threading.Tasks;
using Magister.Api.Enum;
using Magister.Api.Model;

namespace Magister.Api.Providers.Interfaces
{
    public interface IOuderPersoonlijkeGegevensProvider
    {
        Task UpdateProfielGegegevens(PersoonlijkeGegevens persoonlijkeGegevens, int personId);
        Task<PersoonlijkeGegevens> GetPersoonlijkeGegevensAsync(Source source, int personId);
        Task<PersoonlijkeGegevens> ExternalGetPersoonlijkeGegegvensAsync(int personId);

        bool HeeftMobielWijzigRecht(UserAccount activeUserAccount);

        bool HeeftEmailWijzigRecht(UserAccount activeUserAccount);

        Task<bool> UpdatePersoonlijkeGegevens(PersoonlijkeGegevens persoonlijkeGegevens, int personId);

        PersoonlijkeGegevens GetFromCache(int personId);
    }
}
