/*
 * Ends a user account's session, or removes the account outright, by unregistering its push
 * subscription on the school host and revoking its identity tokens before local cleanup.
 * LogOutAsync and DeleteAccountAsync run the same two remote steps, each in its own try/catch, so
 * a failure in one does not stop the other or the local cleanup. UnregisterAzureSubscription
 * builds its URL and token from the stored account record. RevokeIamTokens finds the revocation
 * endpoint through the discovery document. Logout also clears the model when the account is the
 * active one.
 */
using System;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Magister.Api.Helper;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers.Base;
using Magister.Api.Providers.Interfaces;
using Magister.Api.Service.Interface;
using DravaRel.Models.Repos;
using Magister.Api.Interface;
using DravaRel.Models.Config;
using Magister.Api.Model;
using DravaRel.Utils.Auth;

namespace Magister.Api.Providers
{
    public class AccountsCompositionProvider : Provider, IAccountsCompositionProvider
    {
        private readonly IUserAccountsProvider userAccountsProvider;
        private readonly IRequestProvider      requestProvider;
        private readonly IUserAccountsCache    userAccountsCache;
        private readonly IWellKnownRepo        wellKnownRepo;
        private readonly IIdentityAccessManagementConfig iamConfig;
        private readonly IApplication application;
        private readonly DravaRel.ViewModels.IApplication applicationOP;

        public AccountsCompositionProvider(IUserAccountsProvider userAccountsProvider, IRequestProvider requestProvider, IWellKnownRepo wellKnownRepo, IIdentityAccessManagementConfig iamConfig, IApplication application, DravaRel.ViewModels.IApplication applicationOP, IUserAccountsCache userAccountsCache)
        {
            this.userAccountsProvider = userAccountsProvider ?? throw new ArgumentNullException(nameof(userAccountsProvider));
            this.requestProvider      = requestProvider ?? throw new ArgumentNullException(nameof(requestProvider));
            this.userAccountsCache    = userAccountsCache ?? throw new ArgumentNullException(nameof(userAccountsCache));
            this.wellKnownRepo        = wellKnownRepo ?? throw new ArgumentNullException(nameof(wellKnownRepo));
            this.iamConfig            = iamConfig ?? throw new ArgumentNullException(nameof(iamConfig));
            this.application          = application ?? throw new ArgumentNullException(nameof(application));
            this.applicationOP        = applicationOP ?? throw new ArgumentNullException(nameof(applicationOP));
        }

        /// <summary>
        /// Returns true at once for a null or already logged-out account; otherwise returns whether
        /// token revocation succeeded, and local tokens are removed either way.
        /// </summary>
        public async Task<bool> LogOutAsync(UserAccount userAccount)
        {
            if (userAccount == null || userAccount.IsUitgelogd)
            {
                return true;
            }

            try
            {
                // Exceptions are swallowed here so that revocation and local cleanup still run.
                await this.UnregisterAzureSubscription(userAccount);
            }
            catch
            {

            }

            var tokensRevoked = false;
            try
            {
                tokensRevoked = await this.RevokeIamTokens(userAccount);
            }
            catch
            {

            }

            // Local removal comes after both remote calls, which read the account's access and
            // refresh tokens.
            this.userAccountsProvider.RemoveTokensFromAccounts(userAccount);
            var activeUserAccount = userAccountsProvider.GetActiveUserAccount();
            // Accounts are matched on both UuId and TenantId, and the model is cleared before the
            // account is deactivated.
            if (activeUserAccount != null && activeUserAccount.UuId == userAccount.UuId && activeUserAccount.TenantId == userAccount.TenantId)
            {
                await this.applicationOP.ClearModel();
                userAccountsProvider.DeActivateActiveUserAccount();
            }

            // False when revocation threw or the endpoint answered with a non-success status.
            return tokensRevoked;
        }

        /// <summary>
        /// Runs the same best-effort remote steps as logout, without the null or logged-out check,
        /// then deletes the stored account and its object cache.
        /// </summary>
        public async Task DeleteAccountAsync(UserAccount userAccount)
        {
            try
            {
                await this.UnregisterAzureSubscription(userAccount);
            }
            catch
            {

            }

            try
            {
                await this.RevokeIamTokens(userAccount);
            }
            catch
            {

            }

            userAccountsProvider.Delete(userAccount);
            application.DeleteObjectCache(userAccount);
        }

        private async Task UnregisterAzureSubscription(UserAccount userAccount)
        {
            // The stored record with the highest Id for this person and school host supplies both
            // the subscription id in the URL and the token that is sent.
            var storedAccount = this.userAccountsProvider.GetSingleUserWithMaxIdFromPersonId(userAccount.PersonId, userAccount.SchoolHost);
            var url = EndPoints.DeleteUnregisterAzureSubscription(storedAccount.Id.ToString());
            // The token check runs for the passed-in account, while the request sends the stored
            // record's IAMAccessTokenF.
            await this.userAccountsCache.EnsureValidToken(userAccount);
            var response = await this.requestProvider.DeleteAsync<HttpResponseMessage>(userAccount.SchoolHost, url, storedAccount.IAMAccessTokenF);
            if (response.IsSuccessStatusCode)
            {
                this.userAccountsProvider.RemoveSavedPnsHandle(userAccount);
            }
        }

        private async Task<bool> RevokeIamTokens(UserAccount account)
        {
            // With no access token there is nothing to revoke, so this counts as success.
            if (string.IsNullOrWhiteSpace(account.IAMAccessToken))
            {
                return true;
            }

            var discoveryDoc = await this.wellKnownRepo.GetDiscoveryDocument(this.iamConfig.ClientId, false);

            // The configured client id is the default. A string "client_id" claim in the access
            // token's payload overrides it, while a non-string claim keeps the configured id.
            string clientId = this.iamConfig.ClientId;
            var jwtPayload = JwtDecoder.DecodeJwtPayload(account.IAMAccessToken);
            if (jwtPayload != null && jwtPayload.TryGetValue("client_id", out var clientIdAsObject))
            {
                if (clientIdAsObject is string clientIdAsString)
                {
                    clientId = clientIdAsString;
                }
            }

            // The revoke request carries the refresh token, not the access token.
            var requestContent = new TokenContent.RevokeContent(clientId, account.IAMRefreshToken);
            var response       = await this.requestProvider.PostAsync<HttpResponseMessage>(new Uri(discoveryDoc.RevocationEndpoint), requestContent);
            return response.IsSuccessStatusCode;
        }
    }
}
