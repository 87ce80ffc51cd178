/*
 * Registers into Magister's dependency container the services that the DravaRel libraries resolve:
 * cache, browser, HTTP clients, accounts, device, logging, file system, navigation, dialogs and
 * translation. The caller supplies the user, the identity configuration and the connectivity
 * object. The user decides which cache is used, and the configuration supplies the redirect URI
 * for the browser. Registrations must run before anything resolves these interfaces.
 */
using Magister.Api.Interface;
using Magister.Api.Model;
using DravaRel.Models.Config;
using DravaRel.Models.Providers;
using DravaRel.Utils;
using DravaRel.Utils.Auth;
using IIAMHttp = DravaRel.Utils.Http.Interfaces.IAuthHttpClient;
using IHTTP = DravaRel.Utils.Http.Interfaces.IHttpClient;
using DravaRel.Utils.Http.Interfaces;
using DravaRel.Utils.Logging;
using DravaRel.Utils.Services;
using DravaRel.ViewModels.Services;
using Plugin.Fingerprint;
using IDependencyContainer = Magister.Api.Interface.IDependencyContainer;
using PrismNavigationService = DravaRel.ViewModels.Services.INavigationService;

namespace Magister.UI.OPCompatibility
{
    public static class ModuleInitializer
    {
        public static void RegisterDravaRelCompatTypes(IDependencyContainer dependencyContainer, UserAccount user, IIdentityAccessManagementConfig config, IConnectivity connectivity)
        {
            // A signed-in user gets a secure cache keyed by the user's Id as a string, so each
            // user's cached objects are kept apart. With a null user the cache is an Akavache
            // in-memory blob cache, which does not outlive the process.
            var cache = user != null ? SecureObjectCache.CreateObjectCache(user.Id.ToString()) : (IObjectCache)new InMemoryObjectCache(new Akavache.InMemoryBlobCache());
            dependencyContainer.RegisterInstance(cache);

            // config must not be null, because its RedirectUri is read here while the browser
            // instance is built.
            dependencyContainer.RegisterInstance<IdentityModel.OidcClient.Browser.IBrowser>(
                new ExternalAuthenticationBrowser(config.RedirectUri));


            dependencyContainer.RegisterType<IIAMHttp, Magister.Api.Interface.Implementation.RequestProviderActiveUserAccount>();

            // AccountsAdapter is registered as a singleton, unlike the plain RegisterType entries
            // around it.
            dependencyContainer.RegisterTypeSingleton<IAccounts, AccountsAdapter>();
            dependencyContainer
                .RegisterType<IHTTP, Magister.Api.Interface.Implementation.RequestProvider>();

            
            dependencyContainer
                .RegisterType<IDeviceInfoService, DeviceInfoService>();
            // Registers the existing cross-platform fingerprint instance itself, not a type to
            // construct.
            dependencyContainer.RegisterInstance<Plugin.Fingerprint.Abstractions.IFingerprint>(CrossFingerprint.Current);
            // The connectivity object passed in by the caller is registered as-is.
            dependencyContainer.RegisterInstance(connectivity);

            dependencyContainer
                .RegisterTypeSingleton<ILogger, Logger>();
            
            dependencyContainer
                .RegisterTypeSingleton<PiwikLogger>();
            
            dependencyContainer
                .RegisterTypeSingleton<IFileSystemService, FileSystemService>();
            
            dependencyContainer
                .RegisterType<IServices, ServicesImpl>();
            
            // UIServices is built from the navigation and dialog services registered just below.
            dependencyContainer
                .RegisterType<IUIServices, UIServices>();
            
            dependencyContainer
                .RegisterType<PrismNavigationService, DravaRel.ViewModels.Services.NavigationService>();
            dependencyContainer.RegisterTypeSingleton<DravaRel.ViewModels.Services.IDialogService, DialogServiceLogger>();
            // PageDialogService forwards Prism alert calls to a Magister.Core dialog service,
            // which it receives in its constructor.
            dependencyContainer.RegisterTypeSingleton<Prism.Services.IPageDialogService, PageDialogService>();
            dependencyContainer
                .RegisterTypeSingleton<ITranslationService, TranslationService>();
            
        }
    }
}
