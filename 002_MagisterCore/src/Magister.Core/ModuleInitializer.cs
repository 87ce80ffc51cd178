/*
 * Fills the application's dependency container for the core module. Platform-specific pieces are
 * fetched from Xamarin.Forms' DependencyService or from the Cross* plugin singletons and
 * registered as ready-made instances, while core services and handlers are registered by type for
 * the container to build. Notification handlers and app-link handlers each share one interface and
 * are told apart by a string key taken from an enum member's name. The instances are fetched at
 * the moment Register runs, so it must be called after the platform code has made its
 * DependencyService implementations available and before anything resolves these services.
 */
using Magister.Api.Interface;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Enums;
using Magister.Core.Helper;
using Magister.Core.Interfaces;
using Magister.Core.Services;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;
using Plugin.Messaging;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.Toasts;
using Xamarin.Forms;
using Platform = Plugin.DeviceInfo.Abstractions.Platform;

namespace Magister.Core
{
    public static class ModuleInitializer
    {
        public static void Register(IDependencyContainer dependencyContainer)
        {
            var resourceHelper = DependencyService.Get<IResourceHelper>();
            dependencyContainer.RegisterInstance(resourceHelper);

            // No type argument is given, so the instance is registered under the static type of
            // CrossDeviceInfo.Current. The same inference decides the key for resourceHelper and
            // the other var-typed instances here.
            dependencyContainer.RegisterInstance(CrossDeviceInfo.Current);

            var infoService = DependencyService.Get<IInfoService>();
            dependencyContainer.RegisterInstance<IInfoService>(infoService);

            // Only Android is recognised; every other RuntimePlatform value, not just iOS, is
            // registered as Platform.iOS.
            var platform = Device.RuntimePlatform == Device.Android ? Platform.Android : Platform.iOS;
            dependencyContainer.RegisterInstance(platform);

            var toastNotificator = DependencyService.Get<IToastNotificator>();
            dependencyContainer.RegisterInstance(toastNotificator);

            var notificationCenterHelper = DependencyService.Get<INotificationCenterHelper>();
            dependencyContainer.RegisterInstance(notificationCenterHelper);

            var cacheIO = DependencyService.Get<ICacheIO>();
            dependencyContainer.RegisterInstance(cacheIO);

            var keyBoardHelper = DependencyService.Get<IKeyBoardHelper>();
            dependencyContainer.RegisterInstance(keyBoardHelper);

            // These four use RegisterTypeSingleton, while the next two use RegisterType; moving a
            // service from one call to the other changes how the container supplies it to everyone
            // that resolves it.
            dependencyContainer.RegisterTypeSingleton<IDialogService, DialogService>();
            dependencyContainer.RegisterTypeSingleton<IUserContextService, UserContextService>();
            dependencyContainer.RegisterTypeSingleton<IBrowser, MBrowser>();
            dependencyContainer.RegisterTypeSingleton<IMessengerService, MessengerService>();

            dependencyContainer.RegisterType<IAuthenticateService, AuthenticateService>();
            dependencyContainer.RegisterType<IDateTimeService, DateTimeService>();

            dependencyContainer.RegisterTypeSingleton<ILocalNotificationService, LocalNotificationService>();
            dependencyContainer.RegisterType<IRemoteNotificationRegistrationService, RemoteNotificationRegistrationService>();

            // The key is the enum member's name, e.g. PushNotificationType.Cijfer gives "Cijfer".
            // A lookup must use the same ToString() form to reach CijferNotificationHandler, and a
            // new notification type needs both an enum member and a line here.
            dependencyContainer.RegisterType<Notifications.INotificationTypeHandler, Notifications.CijferNotificationHandler>(PushNotificationType.Cijfer.ToString());
            dependencyContainer.RegisterType<Notifications.INotificationTypeHandler, Notifications.AlgemeenNotificationHandler>(PushNotificationType.Algemeen.ToString());
            dependencyContainer.RegisterType<Notifications.INotificationTypeHandler, Notifications.BerichtNotificationHandler>(PushNotificationType.Bericht.ToString());

            // Same keyed scheme for app links: AppLinkType.Huiswerk.ToString() is the key that
            // selects HuiswerkLinkHandler.
            dependencyContainer.RegisterType<IApplinkHandler, AppLinks.OuderavondLinkHandler>(AppLinkType.Ouderavond.ToString());
            dependencyContainer.RegisterType<IApplinkHandler, AppLinks.HuiswerkLinkHandler>(AppLinkType.Huiswerk.ToString());
            dependencyContainer.RegisterType<IApplinkHandler, AppLinks.OpdrachtLinkHandler>(AppLinkType.Opdracht.ToString());

            // Explicit type arguments fix the type these plugin objects are registered under,
            // whatever the static type of each Current or PhoneDialer property is.
            dependencyContainer.RegisterInstance<IPhoneCallTask>(CrossMessaging.Current.PhoneDialer);
            dependencyContainer.RegisterInstance<IPermissions>(CrossPermissions.Current);
            dependencyContainer.RegisterInstance<IConnectivity>(CrossConnectivity.Current);
        }
    }
}
