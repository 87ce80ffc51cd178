/*
 * Exposes the application config, a ClearModel task yielding a UserAccount, and ResetApplication
 * with optional LoginOptions.
 */
using System.Threading.Tasks;
using DravaRel.Models;
using DravaRel.Models.Entities.Accounts;

namespace DravaRel.ViewModels
{
    public interface IApplication
    {
        IApplicationConfig Config { get; }

        Task<UserAccount> ClearModel();

        Task ResetApplication(LoginOptions login = null);
    }
}
