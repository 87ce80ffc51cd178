/*
 * Hosts the Xamarin.Forms application object. The constructor fixes Dutch culture, installs a TLS
 * certificate check, builds the default configuration, fills the dependency container and restores
 * the active user before any page is shown. When started, StartApplication picks the first page
 * from the stored accounts, shows the new-features popup after an upgrade and then the
 * toestemmingen nagger, which runs again whenever an account is selected and on each resume. The
 * sleep and resume hooks persist caches, run housekeeping, toggle the connectivity subscription
 * and re-arm a short token-refresh delay. Services are resolved on demand from the shared
 * DependencyContainer singleton, so the container must be filled before they are used.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Magister.Api;
using Magister.Api.Enum;
using Magister.Api.Helper;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers.Base;
using Magister.Api.Providers.Interfaces;
using Magister.Core.ViewModels.Accounts;
using Magister.UI.Views;
using DravaRel.Utils.Logging;
using DravaRel.ViewModels;
using DravaRel.Views;
using Magister.Core;
using Magister.Core.Enums;
using Magister.Core.Helper;
using Magister.Core.Interfaces;
using Magister.Core.Notifications;
using Magister.Core.Resource;
using Magister.UI.OPCompatibility;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;
using Prism;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Magister.Core.Extension;
using Magister.Api.Model.Toestemmingen;
using DravaRel.Models.Providers;
using DravaRel.Utils.Http;
using DravaRel.Utils.Piwik;
using DravaRel.Utils.Services;
using DravaRel.Models;
using DravaRel.Models.Config;
using DravaRel.Models.Extensions;

namespace Magister.UI
{
    public partial class App : Application, DravaRel.ViewModels.IApplication, Magister.Api.Interface.IApplication, ILoggingApplication
    {
        /// <summary>
        /// Set to true by StartApplication and the resume path, and to false only in the sleep path
        /// that runs when applicationSleep is true.
        /// </summary>
        public bool IsAppInForeground { get; private set; }
        /// <summary>
        /// Every Resolve in this class goes through this process-wide singleton, which
        /// RegisterDependencies resets and refills.
        /// </summary>
        public DependencyContainer Container => DependencyContainer.Instance;
        public IApplicationConfig Config { get; }

        /// <summary>
        /// Kept so RegisterDependencies can let it add platform-specific registrations after the
        /// shared modules.
        /// </summary>
        private readonly IPlatformInitializer platformInitializer;
        /// <summary>
        /// Passed into the compat registrations, subscribed on resume and unsubscribed on sleep, so
        /// it only listens while the app is in the foreground.
        /// </summary>
        private readonly Connectivity connectivityOP;

        /// <summary>
        /// Embedded DER root certificate, loaded once per process. It is used only by the
        /// certificate fallback below, as the single root a rebuilt chain may end in.
        /// </summary>
        private static readonly X509Certificate2 RootCert = new X509Certificate2(Convert.FromBase64String(@"
            MIIENjCCAx6gAwIBAgIBATANBgkqhkiG9w0BAQUFADBvMQswCQYDVQQGEwJTRTEU
            MBIGA1UEChMLQWRkVHJ1c3QgQUIxJjAkBgNVBAsTHUFkZFRydXN0IEV4dGVybmFs
            IFRUUCBOZXR3b3JrMSIwIAYDVQQDExlBZGRUcnVzdCBFeHRlcm5hbCBDQSBSb290
            MB4XDTAwMDUzMDEwNDgzOFoXDTIwMDUzMDEwNDgzOFowbzELMAkGA1UEBhMCU0Ux
            FDASBgNVBAoTC0FkZFRydXN0IEFCMSYwJAYDVQQLEx1BZGRUcnVzdCBFeHRlcm5h
            bCBUVFAgTmV0d29yazEiMCAGA1UEAxMZQWRkVHJ1c3QgRXh0ZXJuYWwgQ0EgUm9v
            dDCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBALf3GjPm8gAELTngTlvt
            H7xsD821+iO2zt6bETOXpClMfZOfvUq8k+0DGuOPz+VtUFrWlymUWoCwSXrbLpX9
            uMq/NzgtHj6RQa1wVsfwTz/oMp50ysiQVOnGXw94nZpAPA6sYapeFI+eh6FqUNzX
            mk6vBbOmcZSccbNQYArHE504B4YCqOmoaSYYkKtMsE8jqzpPhNjfzp/haW+710LX
            a0Tkx63ubUFfclpxCDezeWWkWaCUN/cALw3CknLa0Dhy2xSoRcRdKn23tNbE7qzN
            E0S3ySvdQwAl+mG5aWpYIxG3pzOPVnVZ9c0p10a3CitlttNCbxWyuHv77+ldU9U0
            WicCAwEAAaOB3DCB2TAdBgNVHQ4EFgQUrb2YejS0Jvf6xCZU7wO94CTLVBowCwYD
            VR0PBAQDAgEGMA8GA1UdEwEB/wQFMAMBAf8wgZkGA1UdIwSBkTCBjoAUrb2YejS0
            Jvf6xCZU7wO94CTLVBqhc6RxMG8xCzAJBgNVBAYTAlNFMRQwEgYDVQQKEwtBZGRU
            cnVzdCBBQjEmMCQGA1UECxMdQWRkVHJ1c3QgRXh0ZXJuYWwgVFRQIE5ldHdvcmsx
            IjAgBgNVBAMTGUFkZFRydXN0IEV4dGVybmFsIENBIFJvb3SCAQEwDQYJKoZIhvcN
            AQEFBQADggEBALCb4IUlwtYj4g+WBpKdQZic2YR5gdkeWxQHIzZlj7DYd7usQWxH
            YINRsPkyPef89iYTx4AWpb9a/IfPeHmJIZriTAcKhjW88t5RxNKWt9x+Tu5w/Rw5
            6wwCURQtjr0W4MHfRnXnJK3s9EK0hZNwEGe6nQY1ShjTK3rMUUKhemPR5ruhxSvC
            Nr4TDea9Y355e6cJDUCrat2PisP29owaQgVR1EX1n6diIWgVIEM8med8vSTYqZEX
            c4g/VhsxOBi0cQ+azcgOno4uG+GMmIPLHzHxREzGBHNJdmAPx/i9F4BrLunMTA5a
            mnkPIAou1Z5jJh5VkpTYghdae9C8x49OhgQ="));

        /// <summary>
        /// Builds the fixed configuration: OAuth2 identity settings with a custom-scheme redirect
        /// URI, analytics options, and a user agent derived from the client id and the device.
        /// Pincodes are left null and no extra request headers are supplied.
        /// </summary>
        public static IApplicationConfig DefaultConfig(IDeviceInfo deviceInfo)
        {
            var clientId = "YOUR_CLIENT_ID";
            return new ApplicationConfig
            (
                identityAccessManagement: new IdentityAccessManagementConfig
                (
                    schoolIdentifier: "school-portal.example",
                issuer: "https://accounts.school-portal.example",
                clientId: clientId,
                    redirectUri: new Uri("m6loapp://oauth2redirect/"),
                    scope: "email offline_access openid profile magister.zen calendar.to-do.user"
                ),
                pincodes: null,
                piwikOptions: new PiwikOptions
                (
                    url: "iddinkgroup.piwik.pro",
                    siteId: "YOUR_PIWIK_SITE_ID",
                    campaignCookieDays: 1,
                    referralCookieDays: 2,
                    callExternalUrl: true
                ),
                userAgent: clientId.CreateUserAgent(deviceInfo),
                defaultRequestHeaders: new DefaultRequestHeaders(null));
        }

        /// <summary>
        /// The order matters. Culture is set first so resource lookups are Dutch, Config must exist
        /// before RegisterDependencies reads it, and the theme service can only be resolved after
        /// registration.
        /// </summary>
        public App (IPlatformInitializer platformInitializer, IDeviceInfo deviceInfo, Connectivity connectivity,
            Dictionary<string, string> notificationData, bool registerDependencies = true)
        {
            // Default thread cultures also apply to thread-pool work started later, such as the
            // Task.Run below.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo ("nl-NL");
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.DefaultThreadCurrentCulture;
            ProviderResources.Culture = CultureInfo.DefaultThreadCurrentCulture;
            ViewModelResourceStrings.Culture = CultureInfo.DefaultThreadCurrentCulture;

            InitializeAppCenter ();
            // This is a process-wide ServicePointManager hook, so it affects every
            // HttpWebRequest-based TLS connection, not just this app's own API calls.
            ServicePointManager.ServerCertificateValidationCallback += OnServerCertificateValidationCalled;
            Themes.Styles.Init();

            connectivityOP = connectivity;
            this.platformInitializer = platformInitializer;
            Config = DefaultConfig(deviceInfo);
            // No account is known yet, so the compat registrations receive null. Passing
            // registerDependencies false keeps whatever the container already holds.
            RegisterDependencies (DependencyContainer.Instance, this.platformInitializer, null,
                registerDependencies);

            Container.Resolve<IThemesService>().Init();
            Container.Resolve<IThemesService>().SetupThemeChangedAction();
            LogInvalidTokenState ();

            // A launch notification only changes Settings.UserAccountId, and only when its payload
            // key is present. That change happens before the active account is read below.
            if ( notificationData != null && notificationData.Any () && notificationData.ContainsKey (PushNotificationPropertyName.PAYLOAD.ToString ()) )
                SwitchToUserForNotification (notificationData);

            var activeUserAccount = Container.Resolve<IUserAccountsCache>().ActiveUserAccount;
            // Task.Run keeps SwitchUser's continuations off the caller's context while Wait blocks
            // the constructor until the switch completes.
            if (activeUserAccount != null)
                Task.Run(() => SwitchUser(this, activeUserAccount, null)).Wait();

            Storage.Instance.InitRefreshCache ();

            RequestedThemeChanged += OnRequestedOSThemeChanged;
        }

        /// <summary>
        /// Applies the account to the stored preferences and, if a push handle is stored,
        /// re-registers push for that user without awaiting it. The optional continuation is
        /// invoked with the caller's context afterwards.
        /// </summary>
        public async Task SwitchUser<TContext> (TContext context, UserAccount account,
            Func<TContext, Task> newUserContinuation) where TContext : class
        {
            var accountsProvider = Container.Resolve<IUserAccountsProvider>();
            var compositionProvider = Container.Resolve<IAccountsCompositionProvider>();
            var logger = Container.Resolve<DravaRel.Utils.Logging.ILogger>();
            var navigation = Container.Resolve<INavigationService>();
            var stateService = Container.Resolve<IThemesService>();
            await Prefs.ApplySwitchUser(account, Container.Resolve<IAppSettings>());

            var notif = Container.Resolve<IRemoteNotificationRegistrationService>();
            var settings = Container.Resolve<IAppSettings>();

            if ( !string.IsNullOrWhiteSpace (settings.PNSHandle) )
                notif.RegisterCurrentUser (settings.PNSHandle).FireAndSmother();

            if ( newUserContinuation != null )
                await newUserContinuation (context);
        }

        /// <summary>
        /// Applies only to non-parent accounts. Every other signed-in pupil account is logged out
        /// in parallel, and the outcome is reported through trackEvent.
        /// </summary>
        public static async Task LogoutOtherLeerlingen(Func<UserAccount, Task<bool>> logout, Action<string, Dictionary<string, string>> trackEvent, IEnumerable<UserAccount> accounts, UserAccount account)
        {
            if (account.IsOuderAccount)
                return;

            // Parent accounts and accounts already marked uitgelogd are skipped, along with the
            // account being kept, matched by UuId.
            var leerlingen = accounts.Where(a => !a.IsOuderAccount && !a.IsUitgelogd).Where(a => a.UuId != account.UuId).ToList();
            // Each failure is turned into (false, ex) so one throwing logout cannot end the merged
            // stream early. ToList waits for every result. Example: three pupils where two return
            // true and one throws give "2/3" and one exceptions event.
            var logoutResults = await Observable.Merge(leerlingen.Select(leerling =>
                    logout(leerling).ToObservable()
                        .Select(isLoggedOut => (isLoggedOut, (Exception) null))
                        .Catch<(bool isLoggedOut, Exception ex), Exception>(ex => Observable.Return((false, ex)))
                )).ToList();

            // With no other pupils the merge completes empty and nothing is tracked.
            if (leerlingen.Any()) {
                var loggedOutSuccesfull = logoutResults.Count(x => x.isLoggedOut);
                var exceptions = logoutResults.Select(x => x.ex).Where(ex => ex != null);

                trackEvent("Single-user leerling", new Dictionary<string, string>
                {
                    ["loggedOut"] = $"{leerlingen.Count}",
                    ["loggedOutResult"] = $"{loggedOutSuccesfull}/{leerlingen.Count}"
                });

                exceptions.ForEach(ex => trackEvent("Single-user leerling exceptions", new Dictionary<string, string>
                {
                    ["message"] = ex.Message ?? "",
                    ["exception"] = $"{ex}"
                }));
            }
        }

        public DravaRel.Utils.Logging.ILogger GetLogger () => DependencyContainer.Instance.Resolve<DravaRel.Utils.Logging.ILogger> ();

        /// <summary>
        /// Accepts error-free handshakes and rejects name mismatches outright. Other chain errors
        /// are retried only on Android 5.0, where the chain is rebuilt against the embedded root.
        /// </summary>
        private static bool OnServerCertificateValidationCalled (object sender, X509Certificate certificate,
            X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            if ( errors == System.Net.Security.SslPolicyErrors.None )
                return true;

            if ( (errors & System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch) != 0 )
                return false;

            // Any platform or version other than Android 5.0 keeps the default verdict of
            // rejection.
            if ( CrossDeviceInfo.Current.Platform != Plugin.DeviceInfo.Abstractions.Platform.Android ||
                 CrossDeviceInfo.Current.VersionNumber.Major != 5 || CrossDeviceInfo.Current.VersionNumber.Minor != 0 )
            {
                return false;
            }

            using ( var customChain = new X509Chain () )
            {
                // Reuses the intermediates the platform already collected and adds the embedded
                // root, so the rebuilt chain can reach it.
                customChain.ChainPolicy.ExtraStore.AddRange (chain.ChainPolicy.ExtraStore);
                customChain.ChainPolicy.ExtraStore.Add (RootCert);
                customChain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                // AllowUnknownCertificateAuthority lets Build succeed with an untrusted root. The
                // thumbprint comparison below is therefore the real acceptance test.
                customChain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;

                using ( var x5092 = new X509Certificate2 (certificate) )
                {
                    if ( !customChain.Build (x5092) )
                        return false;

                    // The last chain element is the root. Only a chain ending in exactly the
                    // embedded certificate is accepted.
                    var root = customChain.ChainElements[customChain.ChainElements.Count - 1].Certificate;
                    return root.Thumbprint == RootCert.Thumbprint;
                }
            }
        }

        /// <summary>
        /// With no stored accounts this shows WelcomePage. With accounts but no selected id
        /// (Guid.Empty) it shows the account list. Otherwise it opens the main flyout.
        /// </summary>
        private async Task SetMainPage ()
        {
            var navigation = Container.Resolve<INavigationService>();
            if ( !Container.Resolve<IUserAccountsCache>().HasUserAccounts () )
                await navigation.SetMainPageAsync (Pages.WelcomePage, false);
            else if ( Settings.UserAccountId == Guid.Empty )
                await navigation.SetMainPageAsync (Pages.ListAccountsPage, true);
            else
                await navigation.SetFlyoutPage (Pages.HoofdMenuPage, false);
        }

        /// <summary>
        /// Returns false for unrecognised links so the caller can handle them. Otherwise it returns
        /// true at once, while a handler registered under the link type's name runs later on the
        /// main thread.
        /// </summary>
        public bool HandleAppLinks (string url)
        {
            var type = url.GetAppLinkType();
            if (type == AppLinkType.Unknown)
                return false;

            var handler = Container.Resolve<IApplinkHandler>(type.ToString());
            Device.BeginInvokeOnMainThread (async () => { await handler.Handle (url); });
            return true;
        }

        /// <summary>
        /// Changes only the stored selected account id. The actual switch happens when the
        /// constructor later reads the active account.
        /// </summary>
        private void SwitchToUserForNotification (Dictionary<string, string> notificationData)
        {
            var notification = notificationData.ToCrossNotification();
            var type = notification.GetNotificationTypeHandlerInstance();
            // Stays null when no handler matches the notification type, which leaves the setting
            // unchanged.
            var userData = type?.GetUserAccountToSwitchTo (notification);

            if ( userData != null )
                Settings.UserAccountId = userData.Id;
        }

        /// <summary>
        /// On iOS below 13 a WaitPage is shown first, and startup is queued to the main thread
        /// instead of running inline.
        /// </summary>
        protected override async void OnStart ()
        {
            if (Device.RuntimePlatform == Device.iOS && CrossDeviceInfo.Current.VersionNumber.Major < 13)
            {
                Application.Current.MainPage = new WaitPage();
                Device.BeginInvokeOnMainThread(async () => { await StartApplication(); });
                return;
            }

            await StartApplication();
        }

        /// <summary>
        /// Startup sequence: analytics, then a token-refresh delay, then the first page, the
        /// new-features popup and the nagger. Finally the cache refresh starts and the nagger is
        /// re-run on each account selection.
        /// </summary>
        private async Task StartApplication ()
        {
            InitializeAppCenter ();
            SetDelayedTokenRefreshTime ();
            IsAppInForeground = true;

            await SetMainPage ();
            NotifyUserNewFeaturesWhenUpdate ();

            await HandleToestemmingenNagger();

            // The constructor calls this as well, so it runs twice during a normal launch.
            Storage.Instance.InitRefreshCache ();
            Container
                .Resolve<IMessengerService> ()
                .Subscribe<BaseAccountsViewModel> (this, BaseAccountsViewModel.ACTIVE_ACCOUNT_SELECTED, async (_) =>
                {
                    await HandleToestemmingenNagger();
                }, null);
        }

        /// <summary>
        /// Only iOS passes true here. On other platforms this override does nothing, and the public
        /// overload lets callers decide.
        /// </summary>
        protected override void OnSleep() => OnSleep(Device.RuntimePlatform == Device.iOS);

        /// <summary>
        /// When applicationSleep is true, the active account's caches are saved and flushed,
        /// housekeeping runs, navigation is told about sleep, and connectivity listening stops.
        /// Each step blocks until it is done.
        /// </summary>
        public void OnSleep (bool applicationSleep)
        {
            if ( applicationSleep )
            {
                IsAppInForeground = false;
                var account = Container.Resolve<IUserAccountsProvider>().GetActiveUserAccount();
                if (account != null) {
                    Container.Resolve<IDataCache>().Save(account.Id);
                    Container.Resolve<IObjectCache>()?.Flush().Wait();
                }

                // Wait on the observable blocks until the merged housekeeping completes. Failures
                // were already logged and swallowed inside Housekeep.
                Housekeep(TimeSpan.FromDays(14)).Wait();

                if ( MainPage != null )
                    NavigationService.OnSleep (MainPage);

                connectivityOP.Unsubscribe();
            }
        }

        /// <summary>
        /// The nagger check runs on every platform, even when the platform-specific resume step
        /// does nothing.
        /// </summary>
        protected override async void OnResume() {
            OnResume(Device.RuntimePlatform == Device.iOS);
            await HandleToestemmingenNagger();
        }
        
        /// <summary>
        /// Mirrors OnSleep. It marks the app as foreground, resubscribes to connectivity, delays
        /// token refresh, refreshes the visible page and notifies navigation.
        /// </summary>
        public void OnResume (bool applicationResume)
        {
            if ( applicationResume )
            {
                IsAppInForeground = true;
                connectivityOP.Subscribe();

                SetDelayedTokenRefreshTime ();
                TryRefreshLastActivePageOnResume ();

                if ( MainPage != null )
                    NavigationService.OnResume (MainPage);
            }
        }

        /// <summary>
        /// Does nothing when no account is active. Otherwise the popup check is queued to the main
        /// thread and not awaited.
        /// </summary>
        private void NotifyUserNewFeaturesWhenUpdate ()
        {
            var accountsProvider = Container.Resolve<IUserAccountsProvider> ();
            var account = accountsProvider.GetActiveUserAccount ();

            if ( account != null )
            {
                Device.BeginInvokeOnMainThread (async () =>
                {
                    await NotifyUserNewFeaturesWhenUpdate (account);
                });
            }
        }

        /// <summary>
        /// Shows the new-features popup when the running version is higher than the stored one.
        /// Example: stored 1.2.0 and running 1.3.0 show it once, because the stored value becomes
        /// 1.3.0 before the popup is pushed.
        /// </summary>
        public async Task NotifyUserNewFeaturesWhenUpdate (UserAccount account)
        {
            try
            {
                var lastKnownSettings = Container.Resolve<IAppSettings>();
                var currentAppVersion = new Version(Container.Resolve<IInfoService>().AppVersion);

                if (lastKnownSettings.LastKnownAppVersion < currentAppVersion)
                {
                    lastKnownSettings.LastKnownAppVersion = currentAppVersion;

                    //forward to an overview of the new features
                    await Container.Resolve<INavigationService>().PushPopupPageAsync(Pages.NewFeaturesNagger);
                }
            }
            catch (Exception ex)
            {
                // Errors are reported rather than rethrown, so a bad version string or navigation
                // failure never interrupts startup.
                Helpers.ReportError(ex, "NotifyUserNewFeaturesWhenUpdate", ex?.Message ?? "Onbekende fout");
            }
        }

        /// <summary>
        /// Holds back token refreshes until a two-second delay task completes. This is re-armed on
        /// every start and resume.
        /// </summary>
        public void SetDelayedTokenRefreshTime ()
        {
            var refresher = Container.Resolve<ITokenRefresher>();
            refresher.DelayRefreshUntil(Task.Delay(2000));
        }

        /// <summary>
        /// The handle is stored before registering, so a later SwitchUser can re-register with it
        /// even if this registration fails.
        /// </summary>
        public async Task SavePnsHandle (string pnsHandle)
        {
            Container.Resolve<IAppSettings> ().PNSHandle = pnsHandle;
            await RegisterDeviceForRemoteNotification (pnsHandle);
        }

        public async Task RegisterDeviceForRemoteNotification (string pnsHandle)
        {
            await Container.Resolve<IRemoteNotificationRegistrationService> ().RegisterCurrentUser (pnsHandle);
        }

        /// <summary>
        /// Notifications whose type has no handler are ignored silently.
        /// </summary>
        public async Task HandleReceivedRemoteNotification (IDictionary<string, string> notificationData,
            bool receivedWhileOnForeGround)
        {
            var crossNotification = notificationData.ToCrossNotification();
            var notificationType = crossNotification.GetNotificationTypeHandlerInstance();

            if ( notificationType != null )
                await notificationType.HandleNotification (crossNotification, receivedWhileOnForeGround);
        }

        /// <summary>
        /// Fetches the active account's toestemmingen if needed, then opens a modal for the first
        /// one that is enabled, still to be filled in and saveable, passing its Controle.Reden.
        /// </summary>
        public async Task HandleToestemmingenNagger()
        {
            var accountsProvider = Container.Resolve<IUserAccountsProvider>();
            var toestemmingenProvider = Container.Resolve<IToestemmingenProvider>();
            var account = accountsProvider.GetActiveUserAccount();
            if (account == null)
                return;

            var cachedToestemmingen = toestemmingenProvider.GetCachedToestemmingen(account);
            // The comparison is against midnight today, so only a sync later than midnight today
            // counts as fresh. A sync made late yesterday, or a missing cache, triggers a fetch.
            if(cachedToestemmingen == null || cachedToestemmingen.LastSynchronized <= DateTime.Today)
            {
                var dialogsService = Container.Resolve<IDialogService>();
                var authenticateService = Container.Resolve<IAuthenticateService>();
                var userContextService = Container.Resolve<IUserContextService>();

                // Provider errors are handled by the extension through dialogs and account
                // services. The cache is then re-read, and it may still be null.
                await toestemmingenProvider
                    .GetToestemmingen(account, false)
                    .HandleProviderCallExceptions(dialogsService, accountsProvider, authenticateService, userContextService);
                cachedToestemmingen = toestemmingenProvider.GetCachedToestemmingen(account);
            }

            var toestemmingen = cachedToestemmingen?.Items.FirstOrDefault(t => t.Enabled && t.MoetInvullen && t.MagOpslaan);
            if (toestemmingen == null)
                return;

            var navigationService = Container.Resolve<INavigationService>();
            await navigationService.NavigateToPageModalAsync(Pages.ToestemmingenNagger, toestemmingen.Controle.Reden);
        }

        /// <summary>
        /// Does nothing when offline or when the main page is not a flyout.
        /// </summary>
        private void TryRefreshLastActivePageOnResume ()
        {
            if ( !CrossConnectivity.Current.IsConnected )
                return;

            if ( MainPage is FlyoutPage flyoutPage )
            {
                var current = flyoutPage.Detail;
                var icon = flyoutPage.Flyout;

                // Only a NavigationPage detail whose current page implements IMagisterPage is
                // refreshed.
                if ( current is NavigationPage && (current as NavigationPage).CurrentPage is IMagisterPage )
                    ((current as NavigationPage).CurrentPage as IMagisterPage).RefreshOnResume ();

                // Tells the menu's binding context that presentation changed, so it can update on
                // resume.
                if ( icon is HoofdMenuPage && ((HoofdMenuPage) icon).BindingContext is IIsPresentedChanged )
                    ((IIsPresentedChanged) ((HoofdMenuPage) icon).BindingContext).IsPresentedChanged (flyoutPage, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Resets the container and refills it in order: shared models, compat types, views, this
        /// app and its config objects, platform types, and then the app, Core and Api modules.
        /// </summary>
        private void RegisterDependencies (IDependencyContainer dependencyContainer,
            IPlatformInitializer platformInitializer, UserAccount account, bool registerDependencies)
        {
            // With false the existing registrations are kept and no modal hooks are attached.
            if ( !registerDependencies )
                return;

            dependencyContainer.Reset ();
            // Modal push and pop events are forwarded to the static NavigationService for the
            // whole life of the app.
            ModalPopping += (obj, e) => NavigationService.OnModalPopping (e.Modal, MainPage);
            ModalPopped += (obj, e) => NavigationService.OnModalPopped (e.Modal);

            var adapter = new ContainerRegistryAdapter(dependencyContainer);
            DravaRel.Models.ModuleInitializer.RegisterDependencies(adapter);
            OPCompatibility.ModuleInitializer.RegisterDravaRelCompatTypes (dependencyContainer, account,
                Config.IdentityAccessManagement, connectivityOP);
            DravaRel.Views.ModuleInitializer.RegisterDependencies (adapter);
            // This instance is registered under both IApplication interfaces, so either lookup
            // returns the same object.
            dependencyContainer.RegisterInstance<DravaRel.ViewModels.IApplication> (this);
            dependencyContainer.RegisterInstance (Config);
            dependencyContainer.RegisterInstance (Config.PiwikOptions);
            dependencyContainer.RegisterInstance (Config.IdentityAccessManagement);
            dependencyContainer.RegisterTypeSingleton<IPiwikAnalytics, PiwikAnalytics>();

            if ( platformInitializer != null )
                platformInitializer.RegisterTypes (adapter);

            dependencyContainer.RegisterInstance<Magister.Api.Interface.IApplication> (this);

            ModuleInitializer.Register(dependencyContainer);
            Magister.Core.ModuleInitializer.Register (dependencyContainer);
            Magister.Api.ModuleInitializer.Register (dependencyContainer);
        }

        /// <summary>
        /// Analytics and crash reporting start only on iOS and Android. This runs from both the
        /// constructor and StartApplication.
        /// </summary>
        private static void InitializeAppCenter ()
        {
            if ( Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android )
                AppCenter.Start ("ios=YOUR_IOS_APP_SECRET;android=YOUR_ANDROID_APP_SECRET;",
                                 typeof(Analytics),
                                 typeof(Crashes));
        }

        private void LogInvalidTokenState ()
        {
            var tokenRefresher = Container.Resolve<ITokenRefresher>();
            tokenRefresher.LogOnInvalidTokenState();
        }

        /// <summary>
        /// Invalidates the object cache and prunes all messages (zero age), then returns an empty
        /// account object when one is active and null when none is.
        /// </summary>
        public async Task<DravaRel.Models.Entities.Accounts.UserAccount> ClearModel ()
        {
            Container.Resolve<IObjectCache>()?.InvalidateVacuumFlush()?.Wait();
            await Housekeep(TimeSpan.Zero);

            var accountsProvider = Container.Resolve<IUserAccountsProvider> ();
            return accountsProvider.GetActiveUserAccount () == null ? null : new DravaRel.Models.Entities.Accounts.UserAccount ();
        }

        /// <summary>
        /// Logs in again only when a school host is known. Otherwise nothing happens.
        /// </summary>
        public async Task ResetApplication (LoginOptions login = null)
        {
            var context = Container.Resolve<IUserContextService>();
            if ( context.SchoolHost != null )
            {
                await Container.Resolve<IAuthenticateService>().Login(context.SchoolHost, context.UserInfo);
            }
        }

        public void DeleteObjectCache(UserAccount userAccount)
        {
            SecureObjectCache.DeleteObjectCache(userAccount.Id.ToString());
        }

        /// <summary>
        /// iOS below 13 and Android below 10 always report Unspecified, whatever the framework's
        /// theme value is.
        /// </summary>
        public OSTheme RequestedAppTheme
        {
            get
            {
                var requestedAppTheme = Xamarin.Forms.Application.Current.RequestedTheme;
                if ((Device.RuntimePlatform == Device.iOS && CrossDeviceInfo.Current.VersionNumber.Major < 13) ||
                    (Device.RuntimePlatform == Device.Android && CrossDeviceInfo.Current.VersionNumber.Major < 10))
                {
                    return OSTheme.Unspecified;
                }

                switch (requestedAppTheme)
                {
                    case OSAppTheme.Dark:
                        return OSTheme.Dark;
                    case OSAppTheme.Light:
                        return OSTheme.Light;
                    case OSAppTheme.Unspecified:
                    default:
                        return OSTheme.Unspecified;
                }
            }
        }

        public ResourceDictionary AppResources => Xamarin.Forms.Application.Current.Resources;

        /// <summary>
        /// Set by the theme service through SetRequestedAppThemeChangedAction and invoked on every
        /// OS theme change.
        /// </summary>
        private Action<OSTheme> requestedOSThemesChangeAction;

        public void SetRequestedAppThemeChangedAction(Action<OSTheme> action)
        {
            requestedOSThemesChangeAction = action;
        }

        /// <summary>
        /// Maps the framework theme to OSTheme, with Unspecified and unknown values mapped to
        /// Unspecified, and forwards it to the stored action.
        /// </summary>
        private void OnRequestedOSThemeChanged (object sender, AppThemeChangedEventArgs e)
        {
            OSAppTheme requestedOSTheme = e.RequestedTheme;
            OSTheme osTheme = OSTheme.Unspecified;

            switch (requestedOSTheme)
            {
                case OSAppTheme.Dark:
                    osTheme = OSTheme.Dark;
                    break;
                case OSAppTheme.Light:
                    osTheme = OSTheme.Light;
                    break;
                case OSAppTheme.Unspecified:
                default:
                    break;
            }
            requestedOSThemesChangeAction(osTheme);
        }

        /// <summary>
        /// Runs cache and download cleanup alongside message housekeeping. The timespan affects
        /// only the messages. The result completes once both finish, even if either fails.
        /// </summary>
        private IObservable<Unit> Housekeep(TimeSpan timespan)
        {
            // Observable.Start begins the work immediately on the thread pool, not at
            // subscription. Data older than 28 days ago or later than 28 days ahead is pruned.
            var cacheCleanup = Observable.Start(() => {
                var fourWeeksAgo = DateTime.Now.AddDays(-28);
                var futureDate = DateTime.Now.AddDays(28);
                Container.Resolve<IDataCache>().HouseKeeping(fourWeeksAgo, futureDate);
                Container.Resolve<IFileManager>().DeleteOldDownloads(fourWeeksAgo);
            });

            var autoRemove = Container.Resolve<IBerichten>().Housekeep(timespan);
            // LastOrDefaultAsync yields a single value after both sources complete, even when
            // errors left both empty.
            var actions = Observable
                .Merge(
                    cacheCleanup.Catch<Unit, Exception>(TrackError),
                    autoRemove.Catch<Unit, Exception>(TrackError))
                .LastOrDefaultAsync();

            return actions;
        }

        /// <summary>
        /// Logs the error and substitutes an empty sequence, so the merge in Housekeep keeps going
        /// instead of failing.
        /// </summary>
        private IObservable<Unit> TrackError(Exception ex)
        {
            Container.Resolve<DravaRel.Utils.Logging.ILogger>().TrackError(ex);
            return Observable.Empty<Unit>();
        }
    }
}
