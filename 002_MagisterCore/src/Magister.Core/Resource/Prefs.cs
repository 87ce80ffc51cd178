/*
 * Switches the active user account through the IUserAccountsProvider resolved from the dependency
 * container. The account recorded in settings is deactivated only when there is one and it differs
 * from the new account. A null account only deactivates and activates nothing.
 */
using System;
using System.Threading.Tasks;
using Magister.Api;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers.Interfaces;

namespace Magister.Core.Resource
{
    public static class Prefs
    {
        public static Task ApplySwitchUser(UserAccount account, IAppSettings appSettings)
        {
            if (appSettings == null)
            {
                throw new ArgumentNullException(nameof(appSettings));
            }

            var userAccountsProvider = DependencyContainer.Instance.Resolve<IUserAccountsProvider>();

            // Guid.Empty means settings record no account, so there is nothing to deactivate.
            if (appSettings.NSUserAccountId != Guid.Empty && appSettings.NSUserAccountId != account?.Id)
            {
                userAccountsProvider.DeActivateActiveUserAccount();
            }

            if (account != null)
            {
                userAccountsProvider.SetActiveUserAccount(account);
            }

            return Task.CompletedTask;
        }
    }
}
