using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Magister.Api.Exceptions;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers.Interfaces;
using DravaRel.Utils.Logging;
using Newtonsoft.Json;
using DravaRel.Utils.Auth;
using Magister.Api.Helper;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;

namespace Magister.Api.Storage
{
    /// <summary>
    /// Maakt en beheerd een cache met alle gebruikersaccounts (profielen).
    /// </summary>
    public class UserAccountsCache : IUserAccountsCache
    {
        private ICacheIO cacheIO;
        private IAppSettings appSettings;
        private ITokenRefresher tokenRefresher;
        private ILogger logger;

        internal List<UserAccount> UserAccounts;
        private UserAccount activeUserAccount;

        /// <summary>
        /// Geeft het accountobject terug van het geactiveerde profiel.
        /// </summary>
        public UserAccount ActiveUserAccount
        {
            get
            {
                var actId = appSettings.NSUserAccountId;
                // Guid.Empty means no active profile. It yields null here, whereas LoadUserAccount
                // would throw for the same setting.
                if (actId == Guid.Empty)
                {
                    return null;
                }

                //Bij eerste keer aanroepen van deze getter wordt de accountarray gezocht op het geactiveerde Id, 
                //Vervolgens wordt dit cached voor volgende oproepen.
                if (activeUserAccount == null || activeUserAccount.Id != actId)
                {
                    // Re-resolved whenever the setting points at another id. The result can still
                    // be null when that id is not in the list.
                    ReInitActiveUserAccount();
                }

                return activeUserAccount;
            }
        }

        public List<UserAccount> Accounts => UserAccounts;

        /// <summary>
        /// Orders by Role, then by the child's Roepnaam for child accounts and by Naam for the
        /// rest.
        /// </summary>
        public IEnumerable<UserAccount> AccountsOrdered
            => from item in Accounts
               orderby item.Role, item.Kind == null ? item.Naam : item.Kind.Roepnaam
               select item;

        /// <summary>
        /// Maakt een Cache object aan.
        /// </summary>
        /// <param name="cacheIO">De datalaag voor het wegschrijven van cachebestanden</param>
        /// <param name="appSettings">Instellingen van de applicatie</param>
        /// <param name="refresher">Manager voor het ophalen/vernieuwen van tokens uit de webapiserver</param>
        public UserAccountsCache(ICacheIO cacheIO, IAppSettings appSettings,
            ITokenRefresher refresher, ILogger logger)
        {
            this.cacheIO = cacheIO ?? throw new ArgumentNullException(nameof(cacheIO));
            this.appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));
            tokenRefresher = refresher ?? throw new ArgumentNullException(nameof(refresher));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));

            // Load leaves UserAccounts non-null on first use. Without a cache file, the foreach
            // over a null list throws and the catch installs an empty list.
            Load();
        }

        public void InsertOrReplace(UserAccount userAccount)
        {
            // Matches on Id and skips null entries. Nothing is written to disk; callers must call
            // Save.
            int index = UserAccounts.FindIndex(ua => ua != null && ua.Id == userAccount.Id);

            if (index >= 0)
            {
                UserAccounts[index] = userAccount;
            }
            else
            {
                UserAccounts.Add(userAccount);
            }
        }

        /// <summary>
        /// The file is named after the device id, the same name Load reads. Write failures are
        /// logged, not thrown.
        /// </summary>
        public void Save(Guid deviceId)
        {
            try
            {
                //Schrijf de cache weg
                var cacheJson = new UserAccountsCacheJson(UserAccounts);
                var json = JsonConvert.SerializeObject(cacheJson);

                cacheIO.SaveCache(CreateJsonFileNameFromGuid(deviceId), json, Interface.CacheType.UserAccounts);
            }
            catch (Exception ex)
            {
                logger.TrackError(ex, new Dictionary<string, string>
                {
                    { "DeviceId", deviceId.ToString() }
                });
            }
        }

        public IObservable<Unit> ActiveUserEnsureValidToken()
        {
            return EnsureValidToken(ActiveUserAccount);
        }

        public IObservable<Unit> EnsureValidToken(UserAccount account)
        {
            lock (refreshTokensPadlock)
            {
                // Logged-out accounts and expired refresh tokens fail as an invalid session
                // without any network call.
                if (account.IsUitgelogd || account.IsRefreshTokenExpired(DateTime.UtcNow))
                    return Observable.Throw<Unit>(new OngeldigeSessieException());

                // A refresh only happens when an access token exists and has expired. With no
                // access token at all, success is returned.
                if (!string.IsNullOrWhiteSpace(account.IAMAccessToken) &&
                    account.IsIamTokenExpired(DateTime.UtcNow))
                    return RefreshAccessToken(account).ToObservable();

                return Observable.Return(Unit.Default);
            }
        }

        public Func<Task> CreateActiveUserRefreshAccessTokenFunc()
        {
            return CreateRefreshAccessTokenFunc(ActiveUserAccount);
        }

        public Func<Task> CreateRefreshAccessTokenFunc(UserAccount account)
        {
            //Dit is het moment waarop het actieve account voor het starten van een request bekend is.
            //We verwachten hetzelfde account UserAccount terug bij de call
            var startingRefreshToken = account.IAMRefreshToken;

            return () =>
            {
                lock (refreshTokensPadlock)
                {
                    //Wanneer de returnwaarde false is, dan wijkt de nieuwe token af van de token van
                    //voordat de afgewezen request werd gedaan. We hoeven niets te doen in dat geval,
                    //want de request kan gewoon herstart worden met de token uit het userAccount.
                    return account.IAMRefreshToken?.Equals(startingRefreshToken, StringComparison.OrdinalIgnoreCase) == true
                        //RefreshTokensTask is een task waar alleen na de lock-statement mee geraffeerd kan worden,
                        //om te voorkomen dat twee threads tegelijkertijd een authenticatie-request doen met hetzelfde token.
                        //Dit zou ervoor zorgen dat beide threads er in slagen-hetzelfde nieuwe token te krijgen. Omdat
                        //tokens refresh één keer geldig zijn, breekt het token van de uitkomst van request A de token
                        //in request B, die daarna ook met die onbetrouwbare tokenwaarde doordraait.
                        //Nu zal in bovenstaande if-statement na RefreshTask in request B vrijkomt false worden geretourneerd.
                        ? RefreshAccessToken(account)
                        : Task.CompletedTask;
                };
            };
        }

        /// <summary>
        /// Starts as an already completed task, so the first refresh starts new work.
        /// </summary>
        private Task refreshTokensTask = Task.FromResult("");

        /// <summary>
        /// De padlock om te zorgen dat er maar 1 RefreshTask wordt uitgevoerd tegelijkertijd.
        /// </summary>
        private object refreshTokensPadlock = new object();

        public Task RefreshAccessToken(UserAccount account)
        {
            // The task field is passed by ref so the helper can replace it with the newly started
            // refresh.
            return TaskHelpers.ReuseRunningTask(refreshTokensPadlock, ref refreshTokensTask, 
                () => RefreshAndSaveAccessTokenInternal(account));
        }

        private async Task RefreshAndSaveAccessTokenInternal(UserAccount account)
        {
            if (string.IsNullOrWhiteSpace(account.IAMRefreshToken))
            {
                logger.TrackEvent("EmptyRefreshTokenPrevented", new Dictionary<string, string>
                {
                    { "stacktrace", Environment.StackTrace },
                    { "hasAccessToken", (!string.IsNullOrWhiteSpace(account.IAMAccessToken)).ToString() }
                });

                throw new OngeldigeSessieException();
            }

            // Order matters. The account is updated first because SaveTokensToVerwanteAccounts
            // copies from it. Only then are the related accounts filled and the file saved.
            IAMTokens tokens = new IAMTokens(
                await tokenRefresher.Refresh(account.SchoolHost, account.IAMRefreshToken, account.IAMAccessToken));
            account.UpdateIAMPropertiesFromRefresh(tokens);

            SaveTokensToVerwanteAccounts(account, tokens);

            tokenRefresher.PersistTokenState();
        }

        /// <summary>
        /// Verwijdert een profiel uit het cache systeem.
        /// </summary>
        /// <param name="userAccount"></param>
        public void DeleteUserAccount(UserAccount userAccount)
        {
            // Removal uses List.Remove equality. The accounts file is keyed by device id, but the
            // data cache file is keyed by the account's own Id.
            UserAccounts.Remove(userAccount);
            Save(appSettings.DeviceID);

            //Verwijder het losse profiel-cachebestand
            cacheIO.DeleteCache(CreateJsonFileNameFromGuid(userAccount.Id), Interface.CacheType.Data);
        }

        /// <summary>
        /// Slaat de bearer- en refreshtokens op in de verwante gebruikersaccounts (andere accounts van andere scholen van dezelfde persoon)
        /// </summary>
        /// <param name="userAccount"></param>
        public void SaveTokensToVerwanteAccounts(UserAccount userAccount, IAMTokens iamTokens)
        {
            // Related means the same PersonId and the same SchoolHost, ignoring case. The list
            // includes the account itself.
            IEnumerable<UserAccount> userAccounts = GetVerwanteAccounts(userAccount);

            foreach (UserAccount ua in userAccounts)
            {
                // With null tokens nothing is copied, but the file is still saved.
                if (iamTokens != null)
                {
                    ua.CopyIAMPropertiesFromAccount(userAccount);
                }
            }
            Save(appSettings.DeviceID);
        }

        /// <summary>
        /// Laadt de cache met alle geregistreerde gebruikersaccounts uit het cachebestand dat lokaal is opgeslagen.
        /// </summary>
        public void Load()
        {
            try
            {
                var accountsCache = cacheIO.LoadCache<UserAccountsCacheJson>(CreateJsonFileNameFromGuid(appSettings.DeviceID), CacheType.UserAccounts);

                if (accountsCache != null)
                {
                    UserAccounts = accountsCache.UserAccounts;
                }

                // An exception from any single account discards the whole list through the catch
                // below.
                foreach (UserAccount userAccount in UserAccounts)
                {
                    userAccount.CalcIAMTokens();
                }
            }
            catch (Exception)
            {
                UserAccounts = new List<UserAccount>();
            }
        }

        /// <summary>
        /// Geeft het accountobject op de sessie met de gegeven tenantId en uuId terug, of null.
        /// </summary>
        public UserAccount GetUserAccount(string tenantId, Guid uuId, int personId)
        {
            // A null tenantId matches any tenant. Accounts without a Kind match regardless of
            // personId.
            return Accounts?.FirstOrDefault(a =>
                a.UuId == uuId
                && (tenantId == null || a.TenantId == tenantId)
                && (a.Kind == null || a.Kind.PersoonId == personId));
        }

        public UserAccount GetExistingKindAccount(Persoon kind, UserAccount ouderAccount)
        {
            return Accounts.FirstOrDefault(obj => obj.Kind?.PersoonId == kind.PersoonId && obj.PersonId == ouderAccount.PersonId);
        }

        /// <summary>
        /// DEZE METHODE MAG ALLEEN AANGEROEPEN WORDEN NA UAC.Load()
        /// </summary>
        public void ReInitActiveUserAccount()
        {
            activeUserAccount = LoadUserAccount();
        }

        public bool HasUserAccounts()
        {
            return UserAccounts.Any();
        }

        private UserAccount LoadUserAccount()
        {
            var activeAccountId = appSettings.NSUserAccountId;

            if (activeAccountId == Guid.Empty)
            {
                // The getter checks for Guid.Empty first, so this throw only fires on direct
                // calls. Find returns null for an unknown id.
                throw new KeyNotFoundException("Er is geen actief gebruikersaccount bekend.");
            }

            return UserAccounts.Find(ua => ua.Id == activeAccountId);
        }

        public UserAccount ExistingUserAccount(string gebruikersnaam, Uri schoolHost)
        {
            return Accounts.FirstOrDefault(acc => acc.Gebruikersnaam.Equals(gebruikersnaam, StringComparison.OrdinalIgnoreCase) &&
                acc.SchoolHost.Equals(schoolHost.OriginalString, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Zoekt alle gebruikersaccounts die aan dezelfde persoon zijn gekoppeld
        /// </summary>
        /// <returns>De gebruikersaccounts</returns>
        public IEnumerable<UserAccount> GetVerwanteAccounts(UserAccount account)
        {
            return Accounts.Where(ua =>
                ua.PersonId == account.PersonId &&
                ua.SchoolHost.Equals(account.SchoolHost, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerable<(int personId, string schoolHost)> UniekePersonen()
        {
            // Tuple Distinct compares schoolHost case-sensitively, unlike the OrdinalIgnoreCase
            // matching elsewhere.
            return Accounts.Select(ac => (personId: ac.PersonId, schoolHost: ac.SchoolHost)).Distinct();
        }

        private static string CreateJsonFileNameFromGuid(Guid guid)
        {
            // Uses the default Guid format, for example
            // "1b4e28ba-2fa1-11d2-883f-0016d3cca427.json".
            return guid + ".json";
        }
    }

    public class UserAccountsCacheJson
    {
        public List<UserAccount> UserAccounts = new List<UserAccount>();

        /// <summary>
        /// De constructor is nodig om van dit object te kunnen serializeren met de Json.NET-library
        /// </summary>
        public UserAccountsCacheJson(List<UserAccount> userAccounts)
        {
            UserAccounts = userAccounts;
        }
    }
}
