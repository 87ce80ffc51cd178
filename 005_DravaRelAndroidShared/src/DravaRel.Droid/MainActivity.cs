/*
 * Android entry activity. OnCreate initializes the libraries the shared code depends on, then
 * loads the Forms App with an AndroidInitializer that wraps an ActivityService around this
 * activity, plus a Connectivity instance. The activity also implements IActivityService itself, so
 * shared code can, through that weak wrapper, change the soft input mode or status bar colour or
 * move the task to the back. OnNewIntent passes incoming intents to Essentials and then hands
 * their data to the browser login flow.
 */
using Acr.UserDialogs;
using global::Android.App;
using global::Android.Content.PM;
using DravaRel.Android.Shared;
using DravaRel.Utils.Auth;
using DravaRel.Utils.Services;
using DravaRel.ViewModels.Services;
using PerpetualEngine.Storage;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using App = DravaRel.Views.App;

namespace DravaRel.Droid
{
    /// <summary>
    /// With SingleTop, an intent aimed at the running activity arrives in OnNewIntent instead of
    /// creating a second instance; orientation and screen-size changes do not recreate the
    /// activity.
    /// </summary>
    [Activity(Label = "DravaRel", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity, IActivityService
    {
        protected override void OnCreate(global::Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            // Akavache needs its application name before any cache is used, so this runs before
            // the App exists.
            Akavache.Registrations.Start("DravaRel");

            // Forms, Essentials, UserDialogs and SimpleStorage are initialized before
            // LoadApplication creates the App that uses them.
            Forms.Init(this, bundle);
            Xamarin.Essentials.Platform.Init(this, bundle);
            UserDialogs.Init(this);
            SimpleStorage.SetContext(ApplicationContext);

            // Passing this through ActivityService means shared code holds the activity only
            // through a weak reference.
            LoadApplication(new App(new AndroidInitializer(new ActivityService(this)), new Connectivity()));
        }

        protected override void OnNewIntent(global::Android.Content.Intent intent)
        {
            base.OnNewIntent(intent);

            // Essentials sees the intent before its data string is passed to the login browser.
            Xamarin.Essentials.Platform.OnNewIntent(intent);

            // De terugkeer van de inlogpagina in de browser (m6loapp://oauth2redirect/...).
            ExternalAuthenticationBrowser.OnRedirect(intent.DataString);
        }

        public void AdjustSoftInputMode(WindowSoftInputModeAdjust softInputMode)
        {
            switch (softInputMode)
            {
                case WindowSoftInputModeAdjust.Pan:
                    Window.SetSoftInputMode(global::Android.Views.SoftInput.AdjustPan);
                    break;
                case WindowSoftInputModeAdjust.Resize:
                    Window.SetSoftInputMode(global::Android.Views.SoftInput.AdjustResize);
                    break;
                default:
                    // Any value other than Pan or Resize falls back to AdjustUnspecified.
                    Window.SetSoftInputMode(global::Android.Views.SoftInput.AdjustUnspecified);
                    break;
            }
        }

        public void SetStatusBarColor(Color color)
        {
            Window.SetStatusBarColor(Xamarin.Forms.Platform.Android.ColorExtensions.ToAndroid(color));
        }

        public void MoveToBack()
        {
            // With false, Android moves the task to the back only when this activity is the root
            // of its task.
            MoveTaskToBack(false);
        }
    }
}
