/*
 * The constructor sets Dutch culture, builds the configuration, and fills one Prism container with
 * module, platform and app-level registrations. Everything the app uses afterwards is resolved
 * from that container. Startup and ResetApplication navigate absolutely to the login page. Sleep
 * and resume go to NavigationService with the current main page, and ClearModel drops the active
 * account and invalidates the object cache.
 */
using System;
using System.Globalization;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DravaRel.Models;
using DravaRel.Models.Config;
using DravaRel.Models.Entities.Accounts;
using DravaRel.Models.Providers;
using DravaRel.Utils.Auth;
using DravaRel.Utils.Logging;
using DravaRel.Utils.Piwik;
using DravaRel.Utils.Services;
using DravaRel.ViewModels;
using DravaRel.ViewModels.Services;
using Plugin.DeviceInfo;
using Prism;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;

namespace DravaRel.Views
{
    /// <summary>
    /// De docenten-app: registreert de modellen, viewmodels en pagina's en begint bij de inlogpagina.
    /// </summary>
    public class App : Application, IApplication, ILoggingApplication
    {
        private const string LoginPage = "LoginPage";

        private readonly UnityContainerRegistry container = new UnityContainerRegistry();

        public App(IPlatformInitializer platformInitializer, IConnectivity connectivity)
        {
            // nl-NL becomes the default culture and UI culture for threads that set none of their
            // own, before styles and configuration are created.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("nl-NL");
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.DefaultThreadCurrentCulture;
            Resources.MergedDictionaries.Add(new Styles());

            const string clientId = "YOUR_CLIENT_ID";
            Config = new ApplicationConfig(
                new IdentityAccessManagementConfig("school-portal.example", "https://accounts.school-portal.example", clientId,
                    new Uri("m6loapp://oauth2redirect/"), "email offline_access openid profile magister.zen"),
                new PincodeConfig(),
                new PiwikOptions("iddinkgroup.piwik.pro", "YOUR_PIWIK_SITE_ID", 1, 2, true),
                clientId.CreateUserAgent(CrossDeviceInfo.Current),
                null);

            // Registration runs from the models layer upward: models, then view models, then the
            // unqualified ModuleInitializer, and last the platform initializer's types.
            DravaRel.Models.ModuleInitializer.RegisterDependencies(container);
            DravaRel.ViewModels.ModuleInitializer.RegisterDependencies(container);
            ModuleInitializer.RegisterDependencies(container);
            platformInitializer.RegisterTypes(container);

            // The container registers itself as IContainerProvider and the app as IApplication, so
            // resolved services can reach both.
            container.RegisterInstance<IContainerProvider>(container);
            container.RegisterInstance<IApplication>(this);
            container.RegisterInstance(Config);
            container.RegisterInstance(Config.IdentityAccessManagement);
            container.RegisterInstance(Config.PiwikOptions);
            container.RegisterSingleton<IPiwikAnalytics, PiwikAnalytics>();
            container.RegisterInstance(connectivity);
            // One object cache named "docent" serves the whole app; OnSleep flushes it and
            // ClearModel invalidates it.
            container.RegisterInstance(SecureObjectCache.CreateObjectCache("docent"));
            container.RegisterInstance<IdentityModel.OidcClient.Browser.IBrowser>(
                new ExternalAuthenticationBrowser(Config.IdentityAccessManagement.RedirectUri));
            container.RegisterSingleton<Prism.Services.IPageDialogService, PageDialogService>();

            // Modal pop events are forwarded to NavigationService, and the popping event also
            // passes the current MainPage.
            ModalPopping += (sender, e) => NavigationService.OnModalPopping(e.Modal, MainPage);
            ModalPopped += (sender, e) => NavigationService.OnModalPopped(e.Modal);
        }

        public IApplicationConfig Config { get; }

        public ILogger GetLogger() => Resolve<ILogger>();

        protected override async void OnStart()
        {
            // Met een bewaard account logt de inlogpagina dat account weer in (pincode), anders opent zij de browser.
            var parameters = Resolve<IAccounts>().ActiveUserAccount == null
                ? new NavigationParameters()
                : new NavigationParameters { { "login", new LoginOptions() } };

            await Resolve<INavigationService>().NavigateAsync("/" + LoginPage, parameters);
        }

        protected override void OnSleep()
        {
            // MainPage can still be null before the first navigation sets it, and in that case the
            // call is skipped.
            if (MainPage != null)
                NavigationService.OnSleep(MainPage);

            // Wait() blocks until the object cache has flushed before OnSleep returns.
            Resolve<IObjectCache>().Flush().Wait();
        }

        protected override void OnResume()
        {
            if (MainPage != null)
                NavigationService.OnResume(MainPage);
        }

        /// <summary>
        /// The active account is read before ClearActiveUser runs. The method then invalidates
        /// every cached object and returns that earlier account, which is null if no user was
        /// active.
        /// </summary>
        public async Task<UserAccount> ClearModel()
        {
            var accounts = Resolve<IAccounts>();
            var account = accounts.ActiveUserAccount;

            accounts.ClearActiveUser();
            await Resolve<IObjectCache>().InvalidateAll();

            return account;
        }

        public async Task ResetApplication(LoginOptions login = null)
        {
            // The leading slash makes this an absolute navigation that replaces the page stack. A
            // null login is passed as the "login" parameter unchanged.
            await Resolve<INavigationService>().NavigateAsync("/" + LoginPage, new NavigationParameters { { "login", login } });
        }

        /// <summary>
        /// Casts the container's untyped result, so a registration of the wrong type fails here
        /// with an InvalidCastException.
        /// </summary>
        private T Resolve<T>() => (T)container.Resolve(typeof(T));
    }
}
