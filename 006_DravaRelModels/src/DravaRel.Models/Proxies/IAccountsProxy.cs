/*
 * Declares account API calls: fetching the Account, fetching settings lists from a URI, and
 * setting the API context from a UserAccount.
 */
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Accounts;
using System.Threading.Tasks;

namespace DravaRel.Models.Proxies
{
    public interface IAccountsProxy
    {
        Task<Account> GetAccountAsync();
        Task<ZenApiList<GroepInstellingen>> GetInstellingen(string uri);

        void SetApiContext(UserAccount userAccount);
    }
}
