/*
 * Declares asynchronous deletion and log-out for one user account; only the log-out call reports
 * its outcome, as a bool.
 */
using System.Threading.Tasks;
using Magister.Api.Model;

namespace Magister.Api.Providers.Interfaces {
    public interface IAccountsCompositionProvider {
        Task DeleteAccountAsync(UserAccount userAccount);

        Task<bool> LogOutAsync(UserAccount userAccount);
    }
}
