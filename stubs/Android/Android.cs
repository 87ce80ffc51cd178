// Stand-in for Mono.Android (not served): the Android.* members the app's platform code calls.
// The "device" is this process: files live under Device.DataDirectory, the activity lifecycle is driven by the host.
using System;
using System.Collections.Generic;
using System.IO;

namespace Android
{
    public sealed class Resource
    {
        public sealed class Attribute
        {
            public const int ProgressBarStyleHorizontal = 16842872;
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer, TransferLocalRef, TransferGlobalRef }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

namespace Android.OS
{
    public class Bundle
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public ICollection<string> KeySet() => values.Keys;
        public void PutString(string key, string value) => values[key] = value;
        /// <summary>
        /// Any stored value is returned as its string here, whereas Android's getString gives null
        /// for a value that is not a string.
        /// </summary>
        public string GetString(string key) => values.TryGetValue(key, out var v) ? v?.ToString() : null;
        public object Get(string key) => values.TryGetValue(key, out var v) ? v : null;
    }

    public interface IParcelable { }
    public interface IBinder { }

    public enum BuildVersionCodes { Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Defaults to R and can be set, whereas on a device it is the read-only version of the
            /// installed system.
            /// </summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.R;
        }
    }

    public static class StrictMode
    {
        public static VmPolicy CurrentVmPolicy { get; private set; }
        public static void SetVmPolicy(VmPolicy policy) => CurrentVmPolicy = policy;

        public class VmPolicy
        {
            public class Builder
            {
                public VmPolicy Build() => new VmPolicy();
            }
        }
    }
}

namespace Android.Util
{
    public interface IAttributeSet { }
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }

    public class DisplayMetrics
    {
        /// <summary>
        /// A fixed density of 2 unless set, where Android reports the real screen's.
        /// </summary>
        public float Density { get; set; } = 2f;
        public float ScaledDensity { get; set; } = 2f;
    }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
                default: return value;
            }
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }
    public enum LaunchMode { Multiple, SingleTop, SingleTask, SingleInstance }
    [Flags] public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
}

namespace Android.Content.Res
{
    public class AssetManager { }

    public class Resources
    {
        private static readonly Dictionary<string, int> identifiers = new Dictionary<string, int>();
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            lock (identifiers)
            {
                if (!identifiers.TryGetValue(name, out var id))
                {
                    // Makes up a new id for any name and ignores type and package, where Android
                    // returns 0 for a resource that does not exist.
                    id = 0x01020000 + identifiers.Count + 1;
                    identifiers[name] = id;
                }
                return id;
            }
        }
    }
}

namespace Android.Content
{
    [Flags] public enum ActivityFlags { NewTask = 0x10000000, ClearTop = 0x04000000, GrantReadUriPermission = 1 }

    public class Context
    {
        public static string DataDirectory { get; set; } = Path.Combine(Path.GetTempPath(), "magister-device");
        public static List<Intent> StartedActivities { get; } = new List<Intent>();
        public const string NotificationService = "notification";
        public const string InputMethodService = "input_method";
        private readonly Dictionary<string, object> services = new Dictionary<string, object>();

        public virtual Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();
        public virtual Android.Content.Res.AssetManager Assets { get; } = new Android.Content.Res.AssetManager();
        public virtual string PackageName => "nl.magister.app";
        public virtual Java.IO.File CacheDir => new Java.IO.File(Path.Combine(DataDirectory, "cache"));
        public virtual Context ApplicationContext => Android.App.Application.Context;
        public static event EventHandler<Intent> ActivityStarted;
        /// <summary>
        /// Only records the intent and raises ActivityStarted; no activity is launched.
        /// </summary>
        public virtual void StartActivity(Intent intent) { StartedActivities.Add(intent); ActivityStarted?.Invoke(this, intent); }

        public virtual object GetSystemService(string name)
        {
            lock (services)
            {
                if (!services.TryGetValue(name, out var service))
                    services[name] = service = name == NotificationService ? new Android.App.NotificationManager()
                        : name == InputMethodService ? new Android.Views.InputMethods.InputMethodManager() : null;
                return service;
            }
        }
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent() { }
        public Intent(string action) { Action = action; }

        public string Action { get; set; }
        public string DataString { get; set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public Android.OS.Bundle Extras { get; set; }
        public Intent Target { get; private set; }
        public string Title { get; private set; }

        public Intent PutExtra(string key, string value)
        {
            (Extras ??= new Android.OS.Bundle()).PutString(key, value);
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            DataString = data?.ToString();
            Type = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public static Intent CreateChooser(Intent target, string title) => new Intent("android.intent.action.CHOOSER") { Target = target, Title = title };
    }
}

namespace Android.Net
{
    public class Uri
    {
        private readonly string value;
        public Uri(string value) { this.value = value; }
        public static Uri Parse(string value) => new Uri(value);
        public override string ToString() => value;
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    // The intents a class (activity or service) is declared for in the app's manifest.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }

    public class Service : Android.Content.Context { }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4 }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
    }

    public class NotificationManager
    {
        private readonly List<NotificationChannel> channels = new List<NotificationChannel>();
        public IList<NotificationChannel> NotificationChannels { get { lock (channels) return channels.ToArray(); } }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            // A second channel with an existing id is ignored here, whereas Android updates that
            // channel's name.
            lock (channels) { if (!channels.Exists(c => c.Id == channel.Id)) channels.Add(channel); }
        }
    }

    public static class Application
    {
        public static Android.Content.Context Context { get; set; } = new Android.Content.Context();
    }

    // The host plays Android's part: it calls the Perform* methods in the order Android would.
    public class Activity : Android.Content.Context
    {
        public Android.Content.Intent Intent { get; set; } = new Android.Content.Intent();
        public Android.Views.Window Window { get; } = new Android.Views.Window();
        public Android.Views.LayoutInflater LayoutInflater { get; } = new Android.Views.LayoutInflater();
        public bool IsFinishing { get; private set; }
        public bool IsInBackground { get; private set; }
        public Android.Views.View CurrentFocus { get; set; }

        /// <summary>
        /// Each new activity becomes Application.Context, whereas on Android that context is the
        /// application, not an activity.
        /// </summary>
        public Activity() { Application.Context = this; }

        public void PerformCreate(Android.OS.Bundle bundle) => OnCreate(bundle);
        public void PerformStart() => OnStart();
        public void PerformResume() => OnResume();
        public void PerformNewIntent(Android.Content.Intent intent) { Intent = intent; OnNewIntent(intent); }
        public void PerformPause() => OnPause();
        public void PerformStop() => OnStop();

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { IsInBackground = false; }
        protected virtual void OnNewIntent(Android.Content.Intent intent) { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults) { }

        /// <summary>
        /// Always returns true and only sets a flag, whereas Android returns false when nonRoot is
        /// false and the activity is not the task's root.
        /// </summary>
        public bool MoveTaskToBack(bool nonRoot) { IsInBackground = true; return true; }
        /// <summary>
        /// Only marks the activity as finishing, whereas Android also pauses, stops and destroys
        /// it.
        /// </summary>
        public virtual void Finish() => IsFinishing = true;
    }
}
