/*
 * Registers Android-specific services with the Prism container: the given activity service as an
 * instance, an HTTP handler chosen by OS version, and singleton file and Piwik storage services.
 * On Android 5.0 the handler is a plain HttpClientHandler subclass and a global certificate
 * validation callback is hooked in. Every other version gets the AndroidClientHandler-based
 * handler.
 */
using System;
using DravaRel.Android.Shared.Helpers;
using DravaRel.Android.Shared.Services;
using DravaRel.Utils.Http.Interfaces;
using DravaRel.Utils.Piwik;
using DravaRel.Utils.Services;
using DravaRel.ViewModels.Services;
using PerpetualEngine.Storage;
using Plugin.DeviceInfo;
using Prism;
using Prism.Ioc;

namespace DravaRel.Android.Shared
{
    public class AndroidInitializer : IPlatformInitializer
    {
        private readonly IActivityService activityService;
        /// <summary>
        /// Rejects a null activity service up front, so RegisterTypes never registers a null
        /// instance.
        /// </summary>
        public AndroidInitializer(IActivityService activityService)
        {
            this.activityService = activityService
                ?? throw new ArgumentNullException(nameof(activityService));
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance(activityService);

            if (CrossDeviceInfo.Current.VersionNumber.Major == 5
                && CrossDeviceInfo.Current.VersionNumber.Minor == 0)
            {
                // Removing the handler before adding it keeps the static callback attached only
                // once, even if RegisterTypes runs several times. Removing a delegate that is not
                // attached does nothing.
                System.Net.ServicePointManager.ServerCertificateValidationCallback -=
                    ServerCertificateValidator.OnServerCertificateValidationCalled;
                System.Net.ServicePointManager.ServerCertificateValidationCallback +=
                    ServerCertificateValidator.OnServerCertificateValidationCalled;

                containerRegistry.Register<IHttpMessageHandler, Android5HttpMessageHandler>();
            }
            else
            {
                containerRegistry.Register<IHttpMessageHandler, NativeHttpMessageHandler>();
            }

            containerRegistry.RegisterSingleton<IFileHelper, FileHelper>();
            containerRegistry.RegisterSingleton<IPiwikStorage, PiwikStorage>();
        }
    }
}
