/*
 * Runs sign-in, profile-link building and sign-out for user accounts. Login opens an
 * external-browser IAM login and creates or updates the local accounts from the result. It then
 * navigates: parents go to the child-account list, and other users become the active user with the
 * agenda as the first page. Logout signs the account out through the composition provider, then
 * switches to no active user and shows the all-accounts page. The navigation service is resolved
 * from the dependency container at call time rather than injected.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Magister.Api;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Enums;
using Magister.Core.Interfaces;
using Magister.Core.Mapper;
using DravaRel.Models.Config;
using DravaRel.Models.Providers;

namespace Magister.Core.Services
{
    public class AuthenticateService : IAuthenticateService
    {
        private readonly IIdentityAccessManagement identityAccessManagement;
        private readonly IIdentityAccessManagementConfig config;
        private readonly IUserAccountsProvider userAccountsProvider;
        private readonly IAccountsCompositionProvider accountsCompositionProvider;
        private readonly IApplication application;

        public AuthenticateService(
            IIdentityAccessManagement identityAccessManagement,
            IIdentityAccessManagementConfig config,
            IUserAccountsProvider userAccountsProvider,
            IAccountsCompositionProvider accountsCompositionProvider,
            IApplication application)
        {
            this.identityAccessManagement = identityAccessManagement ?? throw new ArgumentNullException(nameof(identityAccessManagement));
            this.config = config ?? throw new ArgumentNullException(nameof(config));
            this.userAccountsProvider = userAccountsProvider ?? throw new ArgumentNullException(nameof(userAccountsProvider));
            this.accountsCompositionProvider = accountsCompositionProvider ?? throw new ArgumentNullException(nameof(accountsCompositionProvider));
            this.application = application ?? throw new ArgumentNullException(nameof(application));
        }

        public async Task<Unit> Login(string schoolHost = null, LOUserInfo existingUserInfo = null)
        {
            // Tenant id and user name are taken from the existing user info; both are null when
            // none is given.
            var authResult = await identityAccessManagement.LoginExternalBrowser(existingUserInfo?.TenantId, existingUserInfo?.UserName);
            // A null or unauthenticated result ends the login without any navigation.
            if (authResult == null || !authResult.IsAuthenticated)
            {
                return Unit.Default;
            }

            var accounts = await userAccountsProvider.CreateOrUpdateUserAccount(authResult.UserInfo, authResult.IAMTokens);
            // Prefers the first account that is not a parent account or that is visible to
            // parents, and otherwise falls back to the first account of any kind. Given [hidden
            // parent, visible parent] it picks the second; given [hidden parent] it picks that
            // one.
            var account = accounts?.FirstOrDefault(a => !a.IsOuderAccount || a.ZichtbaarVoorOuder) ?? accounts?.FirstOrDefault();
            if (account == null)
            {
                return Unit.Default;
            }

            var activeAccount = userAccountsProvider.GetActiveUserAccount();
            // If the currently active account is among those just returned, no navigation happens
            // and the user stays on the current page.
            if (activeAccount != null && accounts.Any(a => a.Id == activeAccount.Id))
            {
                return Unit.Default;
            }

            var navigationService = DependencyContainer.Instance.Resolve<INavigationService>();
            if (account.IsOuderAccount)
            {
                // Parent accounts are not activated here; their view model is handed to the
                // child-selection page.
                await navigationService.NavigateToPageAsync(Pages.KinderenAccounts, account.ToViewModel());
            }
            else
            {
                // SwitchUser receives a callback that builds the flyout page with the agenda.
                await application.SwitchUser(navigationService, account, async that => await that.CreateOrUpdateFlyoutPageAsync(Pages.Agenda));
            }

            return Unit.Default;
        }

        public Task<Uri> GetProfileUri(UserAccount account)
        {
            if (account == null)
            {
                throw new ArgumentNullException(nameof(account));
            }

            // Tenant id and user name are URL-escaped, with null turned into an empty string. A
            // trailing slash on Authority is trimmed, so exactly one slash comes before "profile".
            return Task.FromResult(new Uri($"{config.Authority.TrimEnd('/')}/profile/#/?tenant={Uri.EscapeDataString(account.TenantId ?? string.Empty)}&user={Uri.EscapeDataString(account.Gebruikersnaam ?? string.Empty)}"));
        }

        public async Task Logout(UserAccount account)
        {
            if (account == null)
            {
                throw new ArgumentNullException(nameof(account));
            }

            // Logs out first. The switch to the all-accounts page runs only after that completes,
            // and is skipped if the logout throws.
            await accountsCompositionProvider.LogOutAsync(account);

            var navigationService = DependencyContainer.Instance.Resolve<INavigationService>();
            // Switches to no account and makes the all-accounts page the main page.
            await application.SwitchUser(navigationService, null, async that => await that.SetMainPageAsync(Pages.AllAccounts, null, true));
        }
    }
}
