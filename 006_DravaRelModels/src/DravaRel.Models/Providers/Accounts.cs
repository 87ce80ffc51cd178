/*
 * Manages user accounts: it builds UserAccount objects from identity data and tokens, tracks which
 * account is active, and saves each change through the accounts repository. The constructor blocks
 * until the repository reports the stored active account. UpdateUserAccount fetches the discovery
 * document and web host metadata. It then wires the auth HTTP client with a token-refresh
 * callback, points the repository at the account's API, and loads account details and settings in
 * parallel. The other update methods change one field and then save.
 */
using System;
using System.Linq;
using DravaRel.Models.Config;
using DravaRel.Models.Entities.Accounts;
using DravaRel.Models.Repos;
using DravaRel.Utils.Auth;
using DravaRel.Utils.Http.Interfaces;
using DravaRel.Utils.Services;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using ReactiveUI;

namespace DravaRel.Models.Providers
{
    public class Accounts : IAccounts
    {
        /// <summary>
        /// Used both to request the web host metadata and to pick the matching link from it, so the
        /// two stay in step.
        /// </summary>
        public const string ZenApiRelation = "magister-api";

        private readonly IAccountsRepo accountsRepo;
        private readonly IWellKnownRepo wellKnownRepo;
        private readonly IDeviceInfoService deviceInfoService;

        private readonly IIdentityAccessManagementConfig identityAccessManagementConfig;
        private readonly IAuthHttpClient authHttpClient;

        public Accounts(IAccountsRepo accountsRepo, IWellKnownRepo wellKnownRepo,
            IDeviceInfoService deviceInfoService, IIdentityAccessManagementConfig identityAccessManagementConfig,
            IAuthHttpClient authHttpClient)
        {
            this.accountsRepo = accountsRepo ?? throw new ArgumentNullException(nameof(accountsRepo));
            this.wellKnownRepo = wellKnownRepo ?? throw new ArgumentNullException(nameof(wellKnownRepo));
            this.deviceInfoService = deviceInfoService ?? throw new ArgumentNullException(nameof(deviceInfoService));
            // These two are not null-checked, so a null here only surfaces when UpdateUserAccount
            // or GetProfileUri runs.
            this.identityAccessManagementConfig = identityAccessManagementConfig;
            this.authHttpClient = authHttpClient;

            // DefaultIfEmpty turns an empty sequence into null instead of letting Wait throw. Wait
            // blocks construction on the task pool subscription and returns the last value
            // emitted.
            ActiveUserAccount = accountsRepo.GetActiveUserAccount()
                .DefaultIfEmpty()
                .SubscribeOn(RxApp.TaskpoolScheduler)
                .Wait();
        }

        public UserAccount ActiveUserAccount { get; internal set; }

        /// <summary>
        /// Builds the account in memory only; nothing is saved until the caller passes it to Save.
        /// </summary>
        public UserAccount CreateUserAccount(UserInfo userInfo, IAMTokens iamTokens, string pincode = null,
            bool biometricsEnabled = false)
        {
            var userAccount = new UserAccount
            {
                Username = userInfo.UserName,

                GivenName = userInfo.GivenName,
                FamilyName = userInfo.FamilyName,
                MiddleName = userInfo.MiddleName,

                Email = userInfo.Email,
                EmailVerified = userInfo.EmailVerified,

                AccessToken = iamTokens.AccessToken,
                RefreshToken = iamTokens.RefreshToken,
                AccessTokenExpiryDate = iamTokens.ExpiryDate,

                TenantId = userInfo.TenantId,
                TenantName = userInfo.TenantName,

                BiometricsEnabled = biometricsEnabled,

                LastKnownAppVersion = deviceInfoService.GetFullAppVersion()
            };

            // A null pincode leaves the pin unset.
            if (pincode != null)
            {
                userAccount.SetPincode(pincode);
            }

            return userAccount;
        }

        public void ClearActiveUser()
        {
            // Only drops the in-memory reference; nothing is saved and the repository's API
            // context is left as it was.
            ActiveUserAccount = null;
        }

        public void SetActiveUser(UserAccount userAccount)
        {
            ActiveUserAccount = userAccount;

            // Keeps the repository's API calls bound to the account that is now active.
            accountsRepo.SetApiContext(userAccount);
        }

        public async Task Save(UserAccount account)
        {
            await accountsRepo.Save(account);
        }

        public async Task RegisterFailedPinAttempt(UserAccount account)
        {
            // No upper limit is applied here; each call adds one and saves.
            account.FailedPinAttempts += 1;
            await accountsRepo.Save(account);
        }

        public async Task ResetFailedPinAttempts(UserAccount account)
        {
            account.FailedPinAttempts = 0;
            await accountsRepo.Save(account);
        }

        public async Task UpdateUserAccount(UserAccount userAccount)
        {
            var discoveryDocument = await wellKnownRepo
                .GetDiscoveryDocument(identityAccessManagementConfig.ClientId).GetAwaiter();

            // The callback receives refreshed tokens. They always update the account in memory,
            // but are saved only when this exact instance is the active account. Any other account
            // keeps its new tokens only if the caller saves it.
            authHttpClient.SetAuthorizationContext(discoveryDocument, identityAccessManagementConfig.ClientId,
                identityAccessManagementConfig.Scopes, userAccount.Tokens, async args =>
                {
                    userAccount.UpdateTokens(args);

                    if (ActiveUserAccount == userAccount)
                    {
                        await accountsRepo.Save(userAccount);
                    }
                });

            var webHostMetadata = await wellKnownRepo.GetWebHostMetadata(ZenApiRelation).GetAwaiter();

            // When no link has the relation, ZenApiBaseUri keeps whatever value it already had.
            var link = webHostMetadata.Links.FirstOrDefault(l => l.Rel == ZenApiRelation);
            if (link != null)
            {
                userAccount.ZenApiBaseUri = new Uri(link.Href);
            }

            // Must come before the two fetches below, which run against this account's API
            // context.
            accountsRepo.SetApiContext(userAccount);

            // Get additional information from Magister.
            var accountTask = accountsRepo.GetUserAccount();
            // Both requests start before either is awaited, so they run together. The method then
            // returns without saving the updated account.
            var instellingenTask = accountsRepo.GetInstellingen().ToTask();

            userAccount.UpdateAccount(await accountTask);
            userAccount.Instellingen = await instellingenTask;
        }

        public async Task UpdatePincode(UserAccount account, string pincode)
        {
            account.SetPincode(pincode);
            await accountsRepo.Save(account);
        }

        public async Task<Uri> GetProfileUri(UserAccount account)
        {
            var discoveryDocument = await wellKnownRepo.GetDiscoveryDocument(identityAccessManagementConfig.ClientId).GetAwaiter();
            // With Issuer I, TenantId T and Username U the result is I/profile/#/?tenant=T&user=U.
            // The values are inserted without escaping.
            return new Uri($"{discoveryDocument.Issuer}/profile/#/?tenant={account.TenantId}&user={account.Username}");
        }

        public async Task UpdateBiometricsEnabled(UserAccount account, bool biometricsEnabled)
        {
            account.BiometricsEnabled = biometricsEnabled;
            await accountsRepo.Save(account);
        }

        public bool IsAccountUpToDate(UserAccount account)
        {
            return true;
        }

        public async Task UpdateLastKnownAppVersion(UserAccount account)
        {
            account.LastKnownAppVersion = deviceInfoService.GetFullAppVersion();
            await accountsRepo.Save(account);
        }

        public async Task SetHintTypeShown(UserAccount account, HintTypesShown hintType)
        {
            // Adds the flag with a bitwise OR, so flags shown before are kept. Setting one that is
            // already present changes nothing but still saves.
            account.HintTypesShown |= hintType;
            await accountsRepo.Save(account);
        }
    }
}
