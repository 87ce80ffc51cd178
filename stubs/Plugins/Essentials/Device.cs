// Stand-in for Xamarin.Essentials (not served): MainThread onto the Xamarin.Forms main-thread queue, and
// Connectivity, DeviceInfo and AppInfo read from Plugins.PhoneState (the host's settings).
using System;
using System.Threading.Tasks;
using Plugins;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) => Xamarin.Forms.Device.BeginInvokeOnMainThread(action);

        public static Task InvokeOnMainThreadAsync(Action action) =>
            InvokeOnMainThreadAsync(() =>
            {
                action();
                return true;
            });

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            BeginInvokeOnMainThread(() =>
            {
                try { done.SetResult(func()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task;
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> func) => InvokeOnMainThreadAsync<Task>(func).Unwrap();
    }

    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) => NetworkAccess = access;

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        static Connectivity() =>
            PhoneState.ConnectivityChanged += (sender, connected) => ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(NetworkAccess));

        /// <summary>
        /// Reports only Internet or None, from the host's connected flag, never Local or
        /// ConstrainedInternet as Xamarin.Essentials can.
        /// </summary>
        public static NetworkAccess NetworkAccess => PhoneState.IsConnected ? NetworkAccess.Internet : NetworkAccess.None;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }

    public enum DevicePlatform
    {
        Unknown,
        Android,
        iOS
    }

    public static class DeviceInfo
    {
        public static string Model => PhoneState.DeviceModel;
        public static string Manufacturer => PhoneState.Manufacturer;
        public static string Name => PhoneState.DeviceName;
        public static string VersionString => PhoneState.OsVersion;
        public static Version Version => Version.TryParse(PhoneState.OsVersion.Contains('.') ? PhoneState.OsVersion : PhoneState.OsVersion + ".0", out var v) ? v : new Version(0, 0);
        /// <summary>
        /// Always Android in this stub, whatever the host sets.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public static class AppInfo
    {
        public static string Name => PhoneState.AppName;
        public static string PackageName => PhoneState.PackageName;
        public static string VersionString => PhoneState.AppVersion;
        public static string BuildString => PhoneState.AppBuild;
    }
}
