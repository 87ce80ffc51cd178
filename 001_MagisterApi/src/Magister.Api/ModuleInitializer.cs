/*
 * Registers the API's HTTP container, providers, caches, file helper and settings in a dependency
 * container. This must run before any of these interfaces are resolved, and again after
 * DependencyContainer.Reset. The providers get a new object on every resolve. The request
 * providers, well-known provider, token refresher, caches and settings are singletons shared by
 * everything that resolves them. Unity builds objects only when they are resolved, so the order of
 * registrations here does not matter as long as the whole method has run first.
 */
using Magister.Api.Helper;
using Magister.Api.Interface;
using Magister.Api.Interface.Implementation;
using Magister.Api.Providers;
using Magister.Api.Providers.Interfaces;
using Magister.Api.Service.Response;
using Magister.Api.Storage;
using System;
using Xamarin.Forms;
using ILaatsteCijferProvider = Magister.Api.Providers.Interfaces.ILaatsteCijferProvider;
using LaatsteCijferProvider = Magister.Api.Providers.LaatsteCijferProvider;

namespace Magister.Api
{
    public static class ModuleInitializer
    {
        /// <summary>
        /// Entry lifetime in seconds for the Keuzewerktijd response memory cache; it is turned into
        /// a TimeSpan below.
        /// </summary>
        private const int MEMORY_CACHE_TIMEOUT_SECONDS = 5;

        public static void Register(IDependencyContainer dependencyContainer)
        {
            // No lifetime manager is given, so each resolve creates a new HttpClientContainer.
            dependencyContainer.RegisterType<IHttpClientContainer, HttpClientContainer>();

            // A singleton built with a TimeSpan of MEMORY_CACHE_TIMEOUT_SECONDS as its only
            // constructor argument, so every consumer shares one cache and its entries.
            dependencyContainer.RegisterTypeSingleton<IMemoryCache<string, KeuzewerktijdResponse>, MemoryCache<string, KeuzewerktijdResponse>>(TimeSpan.FromSeconds(MEMORY_CACHE_TIMEOUT_SECONDS));

            // Singletons, so every provider that depends on these gets the same request provider
            // objects.
            dependencyContainer.RegisterTypeSingleton<IRequestProvider, RequestProvider>();
            dependencyContainer.RegisterTypeSingleton<IRequestProviderActiveUserAccount, RequestProviderActiveUserAccount>();

            // Providers are transient: each resolve builds a new one, while any singleton it
            // depends on is shared.
            dependencyContainer.RegisterType<IStudiewijzersProvider, StudiewijzersProvider>();
            dependencyContainer.RegisterType<IAbsentieProvider, AbsentieProvider>();
            dependencyContainer.RegisterType<IAccountAccessProvider, AccountAccessProvider>();
            dependencyContainer.RegisterType<IAccountsCompositionProvider, AccountsCompositionProvider>();
            dependencyContainer.RegisterType<IAfsprakenProvider, AfsprakenProvider>();
            dependencyContainer.RegisterType<IBerichtProvider, BerichtProvider>();
            dependencyContainer.RegisterType<IContactProvider, ContactProvider>();
            dependencyContainer.RegisterType<IKeuzewerktijdProvider, KeuzewerktijdProvider>();
            dependencyContainer.RegisterType<ILaatsteCijferProvider, LaatsteCijferProvider>();
            dependencyContainer.RegisterType<IOpdrachtenProvider, OpdrachtenProvider>();
            dependencyContainer.RegisterType<IOpleidingenProvider, OpleidingenProvider>();
            dependencyContainer.RegisterType<IUserAccountsProvider, UserAccountsProvider>();
            dependencyContainer.RegisterType<IVersieProvider, VersieProvider>();
            dependencyContainer.RegisterType<IOuderPersoonlijkeGegevensProvider, OuderPersoonlijkeGegevensProvider>();
            dependencyContainer.RegisterType<ILeerlingenPersoonlijkeGegevensProvider, LeerlingenPersoonlijkeGegevensProvider>();
            dependencyContainer.RegisterType<ILeerlingenPersoonlijkeGegevensOuderProvider, LeerlingenPersoonlijkeGegevensOuderProvider>();
            dependencyContainer.RegisterType<ILeermiddelenProvider, LeermiddelenProvider>();
            dependencyContainer.RegisterType<IBijlagenProvider, BijlagenProvider>();
            dependencyContainer.RegisterType<IBronnenProvider, BronnenProvider>();
            dependencyContainer.RegisterType<IOuderavondenProvider, OuderavondenProvider>();
            dependencyContainer.RegisterType<IToestemmingenProvider, ToestemmingenProvider>();

            dependencyContainer.RegisterTypeSingleton<IWellKnownProvider, WellKnownProvider>();
            dependencyContainer.RegisterTypeSingleton<ITokenRefresher, TokenRefresher>();

            // Singletons, so every provider shares the same in-memory cached data. Cache needs
            // IFileHelper in its constructor, and that is registered below.
            dependencyContainer.RegisterTypeSingleton<ICache, Cache>();
            dependencyContainer.RegisterTypeSingleton<IUserAccountsCache, UserAccountsCache>();
            dependencyContainer.RegisterTypeSingleton<IDataCache, DataCache>();

            // Fetches the platform-specific implementation registered with the Xamarin.Forms
            // DependencyService at the time this call runs.
            var fileHelper = DependencyService.Get<IFileHelper>();
            // T is inferred as IFileHelper, so the instance is registered under the interface and
            // resolving IFileHelper returns this object.
            dependencyContainer.RegisterInstance(fileHelper);

            dependencyContainer.RegisterTypeSingleton<IAppSettings, Settings>();
        }
    }
}
