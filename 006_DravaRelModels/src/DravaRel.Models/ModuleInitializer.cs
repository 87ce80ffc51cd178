/*
 * Registers the module's types with the Prism container in layers: HTTP proxies, identity and HTTP
 * clients, repositories, providers and finally the Model that aggregates the providers. Almost
 * every type is registered as a singleton, so the application shares one proxy, repo and provider
 * per interface. It also registers a factory with Splat's Locator that hands out the serializer
 * settings with the tick-based DateTime resolver attached. RegisterDependencies must be called
 * during startup, before anything resolves these interfaces.
 */
using DravaRel.Models.Providers;
using DravaRel.Models.Repos;
using DravaRel.Utils.Http;
using DravaRel.Utils.Http.Interfaces;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;
using Prism.Ioc;
using Splat;

namespace DravaRel.Models
{
    public static class ModuleInitializer
    {
        public static void RegisterDependencies(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<Proxies.IIamProxy, Proxies.IamProxy>();
            containerRegistry.RegisterSingleton<Proxies.IWellKnownProxy, Proxies.WellKnownProxy>();
            containerRegistry.RegisterSingleton<Proxies.IAccountsProxy, Proxies.AccountsProxy>();
            containerRegistry.RegisterSingleton<Proxies.IAgendaProxy, Proxies.AgendaProxy>();
            containerRegistry.RegisterSingleton<Proxies.IVerantwoordingenProxy, Proxies.VerantwoordingenProxy>();
            containerRegistry.RegisterSingleton<Proxies.IDeelnemersProxy, Proxies.DeelnemersProxy>();
            containerRegistry.RegisterSingleton<Proxies.IPersonenProxy, Proxies.PersonenProxy>();
            containerRegistry.RegisterSingleton<Proxies.IToetsenProxy, Proxies.ToetsenProxy>();
            containerRegistry.RegisterSingleton<Proxies.ICijfersProxy, Proxies.CijfersProxy>();
            containerRegistry.RegisterSingleton<Proxies.ISchoolstructuurProxy, Proxies.SchoolstructuurProxy>();
            containerRegistry.RegisterSingleton<Proxies.IBerichtenProxy, Proxies.BerichtenProxy>();
            containerRegistry.RegisterSingleton<Proxies.IContactenProxy, Proxies.ContactenProxy>();
            containerRegistry.RegisterSingleton<Proxies.IMededelingenProxy, Proxies.MededelingenProxy>();

            containerRegistry.RegisterSingleton<IIdentityAccessManagement, IdentityAccessManagement>();
            // The settings object itself is registered, so consumers get that existing instance
            // rather than one built by the container.
            containerRegistry.RegisterInstance(DravaRel.Models.Entities.Serialization.JsonSerializerSettings);
            containerRegistry.RegisterSingleton<IHttpClient, MHttpClient>();
            containerRegistry.RegisterSingleton<IAuthHttpClient, AuthHttpClient>();
            // Unlike its neighbours this is a transient registration, so each resolution creates a
            // new HttpClientFactory.
            containerRegistry.Register<IHttpClientFactory, HttpClientFactory>();

            // Repos and providers are singletons too, so any state they hold is shared by every
            // consumer.
            containerRegistry.RegisterSingleton<IIamRepo, IamRepo>();
            containerRegistry.RegisterSingleton<IWellKnownRepo, WellKnownRepo>();
            containerRegistry.RegisterSingleton<IAccountsRepo, AccountsRepo>();
            containerRegistry.RegisterSingleton<IAfsprakenRepo, AfsprakenRepo>();
            containerRegistry.RegisterSingleton<IVerantwoordingenRepo, VerantwoordingenRepo>();
            containerRegistry.RegisterSingleton<IDeelnemersRepo, DeelnemersRepo>();
            containerRegistry.RegisterSingleton<IPersonenRepo, PersonenRepo>();
            containerRegistry.RegisterSingleton<IToetsenRepo, ToetsenRepo>();
            containerRegistry.RegisterSingleton<ICijfersRepo, CijfersRepo>();
            containerRegistry.RegisterSingleton<ISchoolstructuurRepo, SchoolstructuurRepo>();
            containerRegistry.RegisterSingleton<IBerichtenRepo, BerichtenRepo>();
            containerRegistry.RegisterSingleton<IContactenRepo, ContactenRepo>();
            containerRegistry.RegisterSingleton<IMededelingenRepo, MededelingenRepo>();

            // Splat runs this lambda when the settings are requested, not here; each run sets a
            // new JsonDateTimeContractResolver on the object returned by the static
            // JsonSerializerSettings property before handing it out.
            Locator.CurrentMutable.Register(() =>
            {
                JsonSerializerSettings settings = DravaRel.Models.Entities.Serialization.JsonSerializerSettings;
                settings.ContractResolver = new JsonDateTimeContractResolver();
                return settings;
            });

            containerRegistry.RegisterSingleton<IAccounts, Providers.Accounts>();
            containerRegistry.RegisterSingleton<IAfspraken, Providers.Afspraken>();
            containerRegistry.RegisterSingleton<IVerantwoordingen, Providers.Verantwoordingen>();
            containerRegistry.RegisterSingleton<IPersonen, Providers.Personen>();
            containerRegistry.RegisterSingleton<IToetsen, Providers.Toetsen>();
            containerRegistry.RegisterSingleton<ICijfers, Providers.Cijfers>();
            containerRegistry.RegisterSingleton<IBerichten, Providers.Berichten>();
            containerRegistry.RegisterSingleton<IContacten, Providers.Contacten>();
            containerRegistry.RegisterSingleton<ISchoolstructuur, Providers.Schoolstructuur>();
            containerRegistry.RegisterSingleton<IMededelingen, Providers.Mededelingen>();

            // Model's constructor takes the ten provider interfaces registered just above; the
            // container supplies them when IModel is resolved, and Model throws if any arrives
            // null.
            containerRegistry.RegisterSingleton<IModel, Model>();

            // The current device-info object is registered as an existing instance, so it is
            // shared rather than constructed by the container.
            containerRegistry.RegisterInstance(CrossDeviceInfo.Current);
        }
    }
}
