/*
 * Boots the shared Forms app on Android and routes incoming intents to it. OnCreate runs platform
 * and plugin setup in sequence. It then loads the shared App with device info, connectivity and
 * any notification payload from the launching intent, and replays that intent through OnNewIntent.
 * Notification data goes to the App on the main thread, while a URL is offered to the
 * external-auth redirect check before app-link handling. Lifecycle overrides keep a static
 * foreground flag. The activity also registers platform types for Prism and serves shared code for
 * keyboard mode, status bar colour, backgrounding and finishing.
 */
using Android.App;
using Android.Content.PM;
using Magister.Api.Interface;
using Magister.Droid.Helpers;
using DravaRel.Android.Shared;
using DravaRel.Utils;
using DravaRel.Utils.Services;
using DravaRel.ViewModels.Services;
using System;
using System.Diagnostics;
using Xamarin.Forms;
using App = Magister.UI.App;
using Android.OS;
using Android.Runtime;
using System.Resources;
using System.Linq;
using Android.Gms.Common;
using Android.Util;
using ImageCircle.Forms.Plugin.Droid;
using Acr.UserDialogs;
using FFImageLoading.Forms.Platform;
using PerpetualEngine.Storage;
using Plugin.Toasts;
using Plugin.Permissions;
using Plugin.CurrentActivity;
using Plugin.Messaging;
using Plugin.DeviceInfo;
using Magister.Droid.Notifications;
using Plugin.DeviceInfo.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Prism.Ioc;

namespace Magister.Droid
{
    /// <summary>
    /// SingleTop sends a relaunch to OnNewIntent when this activity is already on top, and the
    /// declared config changes stop rotation from recreating it.
    /// </summary>
    [Activity(Theme = "@style/Default", Label = "Magister", Icon = "@drawable/icon", MainLauncher = false, LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity, IActivityService, Prism.IPlatformInitializer
    {
        #region Props

        /// <summary>
        /// The cast fails if the current Application is not this App type, and the value is null
        /// before LoadApplication runs.
        /// </summary>
        private App App => (App)Xamarin.Forms.Application.Current;

        /// <summary>
        /// Static and shared by every instance. It is false while paused even if the activity is
        /// still partly visible, because OnPause clears it.
        /// </summary>
        public static bool IsInForeGround { get; set; }

        #endregion

        #region Activity

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            // These must be set before base.OnCreate, which reads them while building the Forms
            // layout.
            ToolbarResource = Resource.Layout.Toolbar;
            TabLayoutResource = Resource.Layout.Tabs;

            base.OnCreate(bundle);

            Rg.Plugins.Popup.Popup.Init(this);

            Akavache.Registrations.Start(Akavache.BlobCache.ApplicationName);

            // Flags only take effect when set before Forms.Init.
            Forms.SetFlags("Shapes_Experimental");
            Forms.Init(this, bundle);

            // Replaces any existing VM policy with one built without detection rules.
            StrictMode.SetVmPolicy(new StrictMode.VmPolicy.Builder().Build());

            Xamarin.Essentials.Platform.Init(this, bundle);

            CarouselView.FormsPlugin.Droid.CarouselViewRenderer.Init();
            ImageCircleRenderer.Init();
            UserDialogs.Init(this);
            CachedImageRenderer.Init(true);

            SimpleStorage.SetContext(ApplicationContext);
            DependencyService.Register<ToastNotification>();

            ToastNotification.Init(this);
            CrossMessaging.Current.Settings().Phone.AutoDial = true;
            NotificationHelper.CreateNotificationChannels();

            LoadApplication(new App(this, CrossDeviceInfo.Current, new DravaRel.Utils.Services.Connectivity(), NotificationHelper.ToDictionary(Intent), true));

            // The launching intent's notification data reaches the App twice: once through the
            // constructor and again through HandleReceivedRemoteNotification.
            OnNewIntent(Intent);
        }

        public void RegisterTypes(Prism.Ioc.IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<IFileManager, FileManager>();
            containerRegistry.Register<IMHttpClient, AndroidHttpClient>();
            containerRegistry.Register<IHttpClientNoAutoRedirect, HttpClientNoAutoRedirect>();
            // Prism calls this during App setup. AndroidInitializer, given an ActivityService
            // wrapping this activity, registers the remaining platform types.
            new AndroidInitializer(new ActivityService(this)).RegisterTypes(containerRegistry);
        }

        public static bool UseManagedHttpClientHandler(IDeviceInfo deviceInfo)
        {
            // True only for Android exactly 5.0. For example, 5.1 or 6.0 gives false.
            return deviceInfo.Platform == Plugin.DeviceInfo.Abstractions.Platform.Android && deviceInfo.VersionNumber.Major == 5 && deviceInfo.VersionNumber.Minor == 0;
        }

        protected override void OnNewIntent(Android.Content.Intent intent)
        {
            base.OnNewIntent(intent);

            Xamarin.Essentials.Platform.OnNewIntent(intent);

            var data = NotificationHelper.ToDictionary(intent);

            // ToDictionary yields null when the intent carries no notification data.
            if (data != null)
            {
                Device.BeginInvokeOnMainThread(async () => await App.HandleReceivedRemoteNotification(data, false));
            }

            if (!String.IsNullOrEmpty(intent.DataString))
            {
                // A URL accepted as an auth redirect is consumed here and is not also handled as
                // an app link.
                if (DravaRel.Utils.Auth.ExternalAuthenticationBrowser.OnRedirect(intent.DataString))
                    return;

                App.HandleAppLinks(intent.DataString);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // Forwards results so Plugin.Permissions can complete its pending permission requests.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        #endregion

        #region OnState Events

        protected override void OnPause()
        {
            IsInForeGround = false;
            base.OnPause();
        }

        protected override void OnStop()
        {
            base.OnStop();

            IsInForeGround = false;
        }

        protected override void OnResume()
        {
            base.OnResume();

            Xamarin.Essentials.Platform.OnResume(null);

            IsInForeGround = true;
        }

        protected override void OnStart()
        {
            base.OnStart();
            IsInForeGround = true;
        }

        #endregion

        #region IActivityService

        public void AdjustSoftInputMode(WindowSoftInputModeAdjust softInputMode)
        {
            // Unspecified and any unrecognised value both fall back to AdjustUnspecified.
            switch (softInputMode)
            {
                case WindowSoftInputModeAdjust.Pan:
                    Window.SetSoftInputMode(Android.Views.SoftInput.AdjustPan);
                    break;
                case WindowSoftInputModeAdjust.Resize:
                    Window.SetSoftInputMode(Android.Views.SoftInput.AdjustResize);
                    break;
                case WindowSoftInputModeAdjust.Unspecified:
                    Window.SetSoftInputMode(Android.Views.SoftInput.AdjustUnspecified);
                    break;
                default:
                    Window.SetSoftInputMode(Android.Views.SoftInput.AdjustUnspecified);
                    break;
            }
        }

        public void SetStatusBarColor(Xamarin.Forms.Color color)
        {
            // API 21 is where Window.SetStatusBarColor exists; older devices keep their colour
            // unchanged.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                Window.SetStatusBarColor(Xamarin.Forms.Platform.Android.ColorExtensions.ToAndroid(color));
            }
        }

        public void MoveToBack()
        {
            // With false, the task moves back only when this activity is the task's root.
            MoveTaskToBack(false);
        }

        public void FinishActivity()
        {
            Finish();
        }

        #endregion
    }
}
