// Stand-in for Xamarin.Essentials (not served): Platform lifecycle hooks the Android host calls. The Android
// objects are taken as object so this project needs no Android stand-in; the calls are only counted.
namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static bool Initialized { get; private set; }
        public static object LastIntent { get; private set; }
        public static int ResumeCount { get; private set; }

        /// <summary>
        /// The activity and bundle are ignored; Essentials uses them to track the current activity.
        /// </summary>
        public static void Init(object activity, object bundle) => Initialized = true;

        public static void OnResume(object activity) => ResumeCount++;

        public static void OnNewIntent(object intent) => LastIntent = intent;
    }

    public class FeatureNotSupportedException : System.NotSupportedException
    {
        public FeatureNotSupportedException()
        {
        }

        public FeatureNotSupportedException(string message) : base(message)
        {
        }
    }
}
