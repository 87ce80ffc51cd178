/*
 * Manages the app's locally stored user accounts for Magister schools: creating them after login,
 * refreshing them from the school API, switching and clearing the active account, and deleting
 * accounts. UserAccountsProvider reads and writes accounts through userAccountsCache and persists
 * that store with appSettings.DeviceID after most changes. Server calls go through
 * requestProvider, usually behind EnsureValidToken so the access token is refreshed first. A
 * parent login yields one account per child, grouped as related ("verwante") accounts. Changes are
 * announced to other parts of the app through messengerService using the two message keys declared
 * on the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Reactive.Linq;
using DravaRel.Utils.Http.Interfaces;
using Magister.Api.Enum;

using Magister.Api.Interface;
using Magister.Api.Helper;
using Magister.Api.Exceptions;
using Magister.Api.Model;
using Magister.Api.Service.Base;
using Magister.Api.Service.Dto;
using Magister.Api.Service.Interface;
using Magister.Api.Service.Mapper;
using Magister.Api.Service.Response;
using Magister.Api.Providers.Base;
using DravaRel.Models.Repos;


using DravaRel.Models.Entities.Accounts;
using UserAccount = Magister.Api.Model.UserAccount;
using Persoon = Magister.Api.Model.Persoon;
using DravaRel.Utils.Auth;
using DravaRel.Models.Entities;
using DravaRel.Utils.Logging;
using DravaRel.Utils.Http.ServiceExceptions;
using Magister.Api.Providers.Interfaces;
using AccountDto = Magister.Api.Service.Dto.AccountDto;

namespace Magister.Api.Providers
{
    public class UserAccountsProvider : Base.Provider, IUserAccountsProvider
    {
	    /// <summary>
	    /// Message keys sent through messengerService after accounts are created, updated or
	    /// deleted.
	    /// </summary>
	    public static readonly string MESSAGE_ACCOUNT_CREATED_OR_UPDATED = "UserAccountsProvider.CreateOrUpdateUserAccount";
	    public static readonly string MESSAGE_ACCOUNT_DELETED = "UserAccountsProvider.Delete";

	    /// <summary>
	    /// Role labels handed to the logger in SetActiveUserAccount: parent accounts log as
	    /// ParentDimensionName, all other roles as StudentDimensionName.
	    /// </summary>
	    public static readonly string StudentDimensionName = "leerling";
	    public static readonly string ParentDimensionName = "ouder";
	    
		readonly IAuthHttpClient authHttpClient;
		readonly IRequestProvider requestProvider;
        readonly IUserAccountsCache userAccountsCache;
        readonly IAppSettings appSettings;
        private readonly ICache cache;
        private readonly IMessengerService messengerService;
        private readonly IWellKnownRepo wellKnownRepo;
        private readonly IDataCache dataCache;
        private readonly ILogger logger;

        public UserAccountsProvider(
            IAuthHttpClient authHttpClient,
            IRequestProvider requestProvider, 
            IUserAccountsCache userAccountsCache,
            IAppSettings appSettings,
            IDataCache dataCache,
            ICache cache,
            IMessengerService messengerService,
            IWellKnownRepo wellKnownRepo,
            ILogger logger)
        {
            this.authHttpClient = authHttpClient;
            this.requestProvider = requestProvider ?? throw new ArgumentNullException(nameof(requestProvider));
            this.userAccountsCache = userAccountsCache ?? throw new ArgumentNullException(nameof(userAccountsCache));
            this.appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));
            this.dataCache = dataCache ?? throw new ArgumentNullException(nameof(dataCache));
            this.cache = cache ?? throw new ArgumentNullException(nameof(cache));
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));
            this.wellKnownRepo = wellKnownRepo ?? throw new ArgumentNullException(nameof(wellKnownRepo));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

		/// <summary>
		/// Returns a copy of the cached ordered accounts, so callers can filter or change the list
		/// without touching the cache. Any failure is reported and then rethrown wrapped in a
		/// ProviderException.
		/// </summary>
		public List<UserAccount> GetUserAccounts()
		{
            try
            {
                return userAccountsCache.AccountsOrdered.ToList();
            }
            catch (Exception ex)
            {
                Helper.Helpers.ReportError(ex, "UserAccountsProvider.GetUserAccounts", ex?.Message ?? "null");
                throw new ProviderException(ProviderResources.ERROR_USERACCOUNTS_OPHALEN, ex);
            }
        }

		/// <summary>
		/// Keeps only accounts for this person at this school that are visible to the parent.
		/// </summary>
		public List<UserAccount> GetUserAccounts(int persoonId, string schoolHost)
		{
			return GetUserAccounts().Where(a => a.PersonId == persoonId && a.SchoolHost == schoolHost && a.ZichtbaarVoorOuder).ToList();
        }

        /// <summary>
        /// When several accounts share the person and school, the one with the highest Id wins. If
        /// no account matches, the Max or First call throws.
        /// </summary>
        public UserAccount GetSingleUserWithMaxIdFromPersonId(int fromUserAccountPersonId, string fromSchoolHost) 
        {
            var usersWithPersonId = GetUserAccounts().Where(acc => acc.PersonId == fromUserAccountPersonId && acc.SchoolHost == fromSchoolHost).ToList();
            var maxId = usersWithPersonId.Max(user => user.Id);
            return usersWithPersonId.First(user => user.Id == maxId);
        }

        public UserAccount GetActiveUserAccount()
        {
            return userAccountsCache.ActiveUserAccount;
        }

        /// <summary>
        /// The IAM tokens are set on authHttpClient only for the well-known metadata request and
        /// are cleared right after it, so later calls on that client carry no authorization
        /// context.
        /// </summary>
        public async Task<List<UserAccount>> CreateOrUpdateUserAccount(UserInfo userInfo, IAMTokens iamTokens)
		{
            authHttpClient.SetAuthorizationContext(null, null, null, iamTokens);
			var webHostMetadata = await wellKnownRepo.GetWebHostMetadata("magister-api");
			authHttpClient.SetAuthorizationContext(null, null, null, null);

			var zenUrl = webHostMetadata.Links.FirstOrDefault(l => l.Rel == "magister-api").Href;
			Uri tenantUri = new Uri(zenUrl);
			// Only scheme, host and port of the "magister-api" link are kept; any path on the href
			// is dropped. This base URI and the user name together identify an existing account.
			var zenApiBaseUri = new Uri(tenantUri.GetLeftPart(UriPartial.Authority));

            var matchedUserAccount = userAccountsCache.ExistingUserAccount(userInfo.UserName, zenApiBaseUri);
            List<UserAccount> userAccountsToUpdate;

            if (matchedUserAccount == null)
            {
                // An unknown login creates new accounts. A known login gets its fresh tokens
                // copied to every related account, and the whole related group is returned.
                userAccountsToUpdate = await CreateUserAccount(zenApiBaseUri, userInfo, iamTokens);
            }
            else
            {
                matchedUserAccount.UpdateIAMPropertiesFromRefresh(iamTokens);
                userAccountsCache.SaveTokensToVerwanteAccounts(matchedUserAccount, iamTokens);

                userAccountsToUpdate = userAccountsCache.GetVerwanteAccounts(matchedUserAccount).ToList();
            }

			messengerService.Send(this, MESSAGE_ACCOUNT_CREATED_OR_UPDATED);
			return userAccountsToUpdate;
		}

        /// <summary>
        /// Deletes the given account together with all its related accounts. The offline check runs
        /// inside the try, so it also ends up wrapped in the ERROR_USERACCOUNT_VERWIJDEREN
        /// exception.
        /// </summary>
        public void Delete(UserAccount hoofdAccount)
        {
            var verwanteAccounts = userAccountsCache.GetVerwanteAccounts(hoofdAccount).ToList();

            try
            {
                if (!IsConnected)
                {
                    throw new ProviderException(ProviderResources.ERROR_NOT_CONNECTED_USERACCOUNT_VERWIJDEREN);
                }
                foreach (UserAccount ua in verwanteAccounts)
                {
                    userAccountsCache.DeleteUserAccount(ua);

                    // Cached data is removed under both the account Id and the UuId key.
                    cache.Delete(ua.Id);

                    //ook verwijderen uit oude cache voor alle zekerheid
                    cache.Delete(ua.UuId);
                }

                // Clearing the stored id leaves the app with no active account.
                appSettings.NSUserAccountId = Guid.Empty;


                messengerService.Send(this, MESSAGE_ACCOUNT_DELETED, hoofdAccount);

            }
            catch (Exception ex)
            {
                throw new ProviderException(ProviderResources.ERROR_USERACCOUNT_VERWIJDEREN, ex);
            }
        }

        /// <summary>
        /// Removes a single child account. Unlike Delete, it leaves related accounts alone and
        /// clears the cache only under Id.
        /// </summary>
        public void DeleteKindAccount(UserAccount kindAccount)
        {
            try
            {
                if (!IsConnected)
                {
                    throw new ProviderException(ProviderResources.ERROR_NOT_CONNECTED_USERACCOUNT_VERWIJDEREN);
                }
                userAccountsCache.DeleteUserAccount(kindAccount);

                cache.Delete(kindAccount.Id);

                appSettings.NSUserAccountId = Guid.Empty;
            }
            catch (Exception ex)
            {
                throw new ProviderException(ProviderResources.ERROR_USERACCOUNT_VERWIJDEREN, ex);
            }
        }

        /// <summary>
        /// The order matters: the active id is stored first, then that account's cached data is
        /// loaded, then logging is tagged with the school host and role, and finally the refresh
        /// cache is reset. SchoolHost must be an absolute URI, or the Uri constructor throws.
        /// </summary>
        public void SetActiveUserAccount(UserAccount userAccount)
        {
            appSettings.NSUserAccountId = userAccount.Id;

            dataCache.Load(userAccount.Id);

            var schoolHost = (new Uri(userAccount.SchoolHost)).Host;

            string userTypeProperty = (userAccount.Role ==  Role.Ouder ? ParentDimensionName : StudentDimensionName);
            logger.SetSchoolHost(schoolHost, "LOApp", userTypeProperty);

            Storage.Instance.InitRefreshCache();
        }

        /// <summary>
        /// The data is saved under the current id before that id is cleared. Reversing these two
        /// steps would save under Guid.Empty.
        /// </summary>
        public void DeActivateActiveUserAccount()
        {
            //save data
            dataCache.Save(appSettings.NSUserAccountId);
            appSettings.NSUserAccountId = Guid.Empty;
            cache.Invalidate();
        }

        /// <summary>
        /// Clears the IAM tokens of the account and its related accounts when the store holds
        /// accounts. The store is saved in both cases.
        /// </summary>
        public void RemoveTokensFromAccounts(UserAccount hoofdAccount)
		{
			if (userAccountsCache.Accounts != null)
			{
				foreach (var account in userAccountsCache.GetVerwanteAccounts(hoofdAccount))
				{
					account.ClearIAMTokens();
				}
			}

			userAccountsCache.Save(appSettings.DeviceID);
		}

		/// <summary>
		/// Gives back a delegate from the cache that refreshes this account's access token.
		/// requestProvider calls it when a token has to be renewed.
		/// </summary>
		public Func<Task> RefreshTokensForAccount(UserAccount account)
		{
			return userAccountsCache.CreateRefreshAccessTokenFunc(account);
		}

        /// <summary>
        /// Does nothing when offline. The token is checked first, and then the account is fetched
        /// with that account's token getter and refresh delegate.
        /// </summary>
        public async Task UpdateUserAccount(UserAccount userAccount)
        {
            if (!IsConnected)
            {
                return;
            }

            var account = await userAccountsCache.EnsureValidToken(userAccount)
                .SelectMany(a => requestProvider.GetAsync<AccountDto>(userAccount.SchoolHost, EndPoints.GetAccount, userAccount.IAMAccessTokenF, RefreshTokensForAccount(userAccount)));

            var activeUserAccount = userAccountsCache.ActiveUserAccount;
            // A fetched account for a different person than the active account aborts the update
            // before anything is changed.
            if (activeUserAccount != null && account != null && account.Persoon?.Id != activeUserAccount.PersonId)
            {
                throw new ProviderException(ProviderResources.ERROR_USERACCOUNT_UDPATEN);
            }

            userAccount.LastSynchronized = DateTime.UtcNow;
            userAccount.UpdateAccountWith(account);

            // UpdateFoto fetches a photo only if the last fetch is more than 24 hours old.
            await UpdateFoto(userAccount);

            //Zichtbaarheid van account updaten bij ouder
            if (userAccount.Role == Role.Ouder)
            {
                //update alle andere accounts
                var otherAccounts = userAccountsCache.GetVerwanteAccounts(userAccount).Where(ua => !ReferenceEquals(ua, userAccount));
                // Related accounts of a parent share its privileges and are stored one by one.
                UpdatePrivilegesForAccounts(otherAccounts, userAccount.Privileges);

                // If the child is missing or hidden, UpdateKind saves the account as hidden and
                // throws. The InsertOrReplace and ReInitActiveUserAccount below are then skipped.
                await UpdateKind(userAccount);
            }

            userAccountsCache.InsertOrReplace(userAccount);

            userAccountsCache.ReInitActiveUserAccount();
        }

        /// <summary>
        /// Skips null accounts and accounts synced within the last hour. Parent accounts also have
        /// their children's consent refreshed.
        /// </summary>
        public async Task UpdateUserAccountWhenRequiredAsync(UserAccount userAccount)
        {
            if (userAccount != null && ShouldSynchronizeUserAccount(userAccount.LastSynchronized))
            {
                await UpdateUserAccount(userAccount);
                if (userAccount.IsOuderAccount)
                {
                    await UpdateOuderToestemmingBijKinderen(userAccount.TenantId, userAccount.UuId);
                }
            }
        }

        /// <summary>
        /// The list is materialised first, because InsertOrReplace changes the store that the
        /// incoming query may be reading.
        /// </summary>
        private void UpdatePrivilegesForAccounts(IEnumerable<UserAccount> accounts, List<Privilege> privileges)
		{
			foreach (var account in accounts.ToList())
			{
				account.Privileges = privileges;

				userAccountsCache.InsertOrReplace(account);
			}
		}

		/// <summary>
		/// Compares in local time after adding one hour. For example, a sync 45 minutes ago returns
		/// false and one 61 minutes ago returns true. A default DateTime always returns true.
		/// </summary>
		private static bool ShouldSynchronizeUserAccount(DateTime lastSynchronized)
		{
			return lastSynchronized.AddHours(1).ToLocalTime() < DateTime.Now;
		}

		/// <summary>
		/// Returns the accounts that share the person id and school host of the account matching
		/// tenant and uuid, with duplicates removed.
		/// </summary>
		public IEnumerable<UserAccount> GetKinderenFromCache(string tenantId, Guid uuid)
		{
			var ouderAccount = GetUserAccounts().FirstOrDefault(oa => oa.TenantId == tenantId && oa.UuId == uuid);
			return userAccountsCache.Accounts.Where(ac => ac.PersonId == ouderAccount.PersonId && ac.SchoolHost == ouderAccount.SchoolHost).Distinct();
		}

		/// <summary>
		/// Brings the related accounts in line with the children the server now returns for this
		/// parent, matching them on Kind.PersoonId.
		/// </summary>
		public async Task UpdateOuderToestemmingBijKinderen(string tenantId, Guid uuid)
		{
			var ouderAccount = GetUserAccounts().FirstOrDefault(a => a.TenantId == tenantId && a.UuId == uuid);

            var kinderenResponse = await GetKinderen(ouderAccount);
			var verwanteAccounts = userAccountsCache.GetVerwanteAccounts(ouderAccount).ToList();

			var kinderen = PersoonMapper.ToModel(kinderenResponse);
			foreach (var kind in kinderen)
			{
				var kindAccount = verwanteAccounts.FirstOrDefault(a => a.Kind?.PersoonId == kind.PersoonId);
				if (kindAccount != null) //update
				{
					// A visible child gets its photo refreshed. A hidden child has its photo
					// dropped. Either way the visibility is stored through
					// SetToestemmingTotAccount.
					if (kind.ZichtbaarVoorOuder)
					{
						await UpdateFoto(kindAccount);
					}
					else if (!kind.ZichtbaarVoorOuder)
					{
						kindAccount.PhotoStream = null;
					}

                    SetToestemmingTotAccount(kindAccount, kind.ZichtbaarVoorOuder);
                }
				else // Create: er is er niet al 1 in de verwantenlijst
				{
					// A child with no related account yet gets a new account built from the
					// parent, with a photo, and it is announced as created.
					kindAccount = UserAccount.CreateKindAccount(ouderAccount, kind);
					await UpdateFoto(kindAccount);

					userAccountsCache.InsertOrReplace(kindAccount);

					messengerService.Send(this, MESSAGE_ACCOUNT_CREATED_OR_UPDATED);
				}
			}

			//Verwijderen
			DeleteKinderen(verwanteAccounts, kinderen);
		}

        /// <summary>
        /// Records the push registration handle and the registration time, then persists the store.
        /// </summary>
        public void UpdatePnsHandle(UserAccount userAccount, string pnsHandle)
        {
            userAccount.LastRegisteredPnsHandle = pnsHandle;
            userAccount.LastNotificationRegistration = DateTime.Now;

            userAccountsCache.InsertOrReplace(userAccount);
            userAccountsCache.Save(appSettings.DeviceID);
        }

        public void RemoveSavedPnsHandle(UserAccount userAccount)
        {
            userAccount.LastRegisteredPnsHandle = string.Empty;
            // new DateTime() is DateTime.MinValue, which marks the account as never registered.
            userAccount.LastNotificationRegistration = new DateTime();

            userAccountsCache.InsertOrReplace(userAccount);
            userAccountsCache.Save(appSettings.DeviceID);
        }

        /// <summary>
        /// Collects related accounts whose child is no longer in the server list. This method
        /// removes nothing itself; it only sends that list with MESSAGE_ACCOUNT_DELETED when the
        /// list is not empty.
        /// </summary>
        private void DeleteKinderen(List<UserAccount> verwanteAccounts, List<Persoon> kinderen)
		{
            var kindAccountsToDelete = new List<UserAccount>();
			foreach (var kindAccount in verwanteAccounts)
			{
				if (!kinderen.Any(a => a.PersoonId == kindAccount.Kind.PersoonId))
				{
					kindAccountsToDelete.Add(kindAccount);
				}
            }

			if (kindAccountsToDelete.Any())
			{
				messengerService.Send(this, MESSAGE_ACCOUNT_DELETED, kindAccountsToDelete);
			}
		}

		public UserAccount GetUserAccount(string tenantId, Guid uuId, int personId)
		{
			return userAccountsCache.GetUserAccount(tenantId, uuId, personId);
		}

        /// <summary>
        /// Reports whether the cache holds any accounts at all, not whether one is currently
        /// active.
        /// </summary>
        public bool HasActiveUserAccount()
        {
            return userAccountsCache.HasUserAccounts();
        }

        /// <summary>
        /// Looks up this account's child among the server's children by Id. The child is copied
        /// onto the account only when it is still present and visible.
        /// </summary>
        private async Task UpdateKind(UserAccount userAccount)
		{
			var kinderen = PersoonMapper.ToModel(await GetKinderen(userAccount));
			var kind = kinderen?.FirstOrDefault(k => k.Id == userAccount.Kind.Id) ?? null;

			if (kind == null || !kind.ZichtbaarVoorOuder)
			{
				SetToestemmingTotAccount(userAccount, false);
				throw new ProviderException(DialogMessageTextHelper.GetKindAccountVerwijderenText());
			}

			userAccount.Kind = kind;
		}

		/// <summary>
		/// The existence check is repeated here as a guard. GeenToegangMagisterException passes
		/// through unchanged, and every other exception, including the ProviderExceptions thrown in
		/// this block, is wrapped in ERROR_USERACCOUNT_MAKEN. The finally block persists the store
		/// on success and on failure.
		/// </summary>
		private async Task<List<UserAccount>> CreateUserAccount(Uri zenApiBaseUri, UserInfo userInfo, IAMTokens iamTokens)
		{
			List<UserAccount> userAccounts = new List<UserAccount>(1);
			
			try
			{
				if (userAccountsCache.ExistingUserAccount(userInfo.UserName, zenApiBaseUri) != null)
				{
					throw new ProviderException(ProviderResources.ERROR_USERACCOUNT_MAKEN_BESTAAl_AL, null, ProviderExceptionSeverity.Info);
				}

				// The new account is not stored yet, so the raw access token is used and no
				// refresh delegate is passed.
				var accountDto = await requestProvider.GetAsync<AccountDto>(zenApiBaseUri.AbsoluteUri, EndPoints.GetAccount, () => iamTokens?.AccessToken, null);
				if (accountDto?.Roles == null || accountDto.Roles.Count == 0)
				{
					throw new ProviderException(ProviderResources.ERROR_USERACCOUNT_GEEN_ROL);
				}
				// Only the first role counts. Its name is parsed to Role, and an unknown name
				// becomes Role.None and is rejected below.
				var role = accountDto.Roles.FirstOrDefault().Naam.ToEnum<Role>(Role.None);
				switch (role)
				{
				case Role.Leerling:
                    // A student yields one account, while a parent yields one account per child,
                    // which may be an empty list.
                    userAccounts = new List<UserAccount> { await CreateLeerlingAccount(zenApiBaseUri, userInfo, iamTokens, accountDto) };
					break;
				case Role.Ouder:
					userAccounts = await CreateOuderAccount(zenApiBaseUri, userInfo, iamTokens, accountDto);
					break;
				case Role.None:
				default:
					throw new ProviderException(ProviderResources.ERROR_USERACCOUNT_MAKEN_ROL);
				}

				foreach (var ua in userAccounts)
				{
					userAccountsCache.InsertOrReplace(ua);
				}

				return userAccounts;
			}
			catch (GeenToegangMagisterException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new ProviderException(ProviderResources.ERROR_USERACCOUNT_MAKEN, ex);
			}
			finally
			{
				userAccountsCache.Save(appSettings.DeviceID);
            }
        }

        /// <summary>
        /// Builds the student account and attaches its photo. A missing photo or too few privileges
        /// leave PhotoStream null.
        /// </summary>
        private async Task<UserAccount> CreateLeerlingAccount(Uri zenApiBaseUri, UserInfo userInfo, IAMTokens iamTokens, AccountDto accountDto)
		{
			var userAccount = UserAccount.CreateLeerlingAccount(zenApiBaseUri, userInfo, iamTokens, accountDto);

			userAccount.PhotoStream = await GetFoto(userAccount.SchoolHost, accountDto.Persoon.Id, userAccount.IAMAccessTokenF, RefreshTokensForAccount(userAccount));

			return userAccount;
		}

		/// <summary>
		/// Children are fetched with the parent's person id, and each child becomes its own account
		/// whose photo is loaded through UpdateFoto.
		/// </summary>
		private async Task<List<UserAccount>> CreateOuderAccount(Uri zenApiBaseUri, UserInfo userInfo, IAMTokens iamTokens, AccountDto accountDto)
		{
			var kinderen = await GetKinderen(accountDto.Persoon.Id, zenApiBaseUri.AbsoluteUri, () => iamTokens?.AccessToken, null);
            
			var kindUserAccounts = PersoonMapper.ToModel(kinderen).Select(kind =>
				UserAccount.CreateKindAccount(zenApiBaseUri, userInfo, iamTokens, accountDto, kind)).ToList();

			foreach (var kindUserAccount in kindUserAccounts)
			{
				await UpdateFoto(kindUserAccount);
			}

			return kindUserAccounts;
		}

		/// <summary>
		/// Stores the visibility both on the account and on its Kind, stamps the sync time and
		/// persists the store immediately.
		/// </summary>
		private void SetToestemmingTotAccount(UserAccount account, bool zichtbaarVoorOuder)
		{
			account.ZichtbaarVoorOuder = zichtbaarVoorOuder;
			account.Kind.ZichtbaarVoorOuder = zichtbaarVoorOuder;
			account.LastSynchronized = DateTime.UtcNow;

			userAccountsCache.InsertOrReplace(account);
			userAccountsCache.Save(appSettings.DeviceID);
		}

		/// <summary>
		/// Parent accounts show the child's photo, so the child's Id is used. Other accounts use
		/// their own PersonId.
		/// </summary>
		private int GetFotoPersoonId(UserAccount userAccount)
		{
			return userAccount.Role == Role.Ouder ? userAccount.Kind.Id : userAccount.PersonId;
		}

		private async Task UpdateFoto(UserAccount account)
		{
			var lastSynchronized = account.PhotoLastSynced;
			if (lastSynchronized.AddHours(24) < DateTime.UtcNow)
			{
				// The timestamp is set before the request, so a failed fetch is not retried for 24
				// hours.
				account.PhotoLastSynced = DateTime.UtcNow;

				// Any error in token validation or the fetch is swallowed and leaves PhotoStream
				// unchanged. A null result from GetFoto does overwrite it.
				await userAccountsCache.EnsureValidToken(account)
					.SelectMany(a => GetFoto(account.SchoolHost, GetFotoPersoonId(account), account.IAMAccessTokenF, RefreshTokensForAccount(account)))
					.Do(foto => account.PhotoStream = foto)
					.Catch(Observable.Return<byte[]>(null));
			}
		}

		/// <summary>
		/// Downloads the photo bytes. A not-found error or missing privileges become null, while
		/// other errors propagate.
		/// </summary>
		private async Task<byte[]> GetFoto(string host, int persoonId, Func<string> iamToken, Func<Task> refreshToken)
		{
			return await requestProvider.GetAsync<HttpResponseMessage>(
														host, 
														EndPoints.GetFoto(persoonId), 
														iamToken, 
														refreshToken)
												.SelectMany(res => res.Content.ReadAsByteArrayAsync())
												.Catch((ServiceNotFoundException ex) => Observable.Return<byte[]>(null))
												.Catch((OnvoldoendePrivilegeException ex) => Observable.Return<byte[]>(null));
		}

		/// <summary>
		/// Makes sure the token is valid, then fetches the children with the account's own token
		/// getter and refresh delegate.
		/// </summary>
		private async Task<List<KindDto>> GetKinderen(UserAccount account)
		{
            var result = await userAccountsCache.EnsureValidToken(account).SelectMany(a => GetKinderen(account.PersonId, account.SchoolHost, account.IAMAccessTokenF, RefreshTokensForAccount(account)));
            return result;
		}

        /// <summary>
        /// Returns only the Items of the response.
        /// </summary>
        private async Task<List<KindDto>> GetKinderen(int persoonId, string schoolhost, Func<string> iamToken, Func<Task> refreshToken)
		{
			return await requestProvider.GetAsync<KinderenResponse>(
															schoolhost, 
															EndPoints.GetKinderenGetEndpoint(persoonId), 
															iamToken, 
															refreshToken)
														.Select(r => r.Items);
		}
	}
}
