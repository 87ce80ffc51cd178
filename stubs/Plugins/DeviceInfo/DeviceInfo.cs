// Stand-in for Plugin.DeviceInfo (Xam.Plugin.DeviceInfo; not served): an Android phone whose OS version and model
// come from Plugins.PhoneState (host settings) and whose id is a Guid kept in the app data folder.
using System;
using System.IO;
using Plugins;

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform
    {
        Unknown,
        Android,
        iOS
    }

    public interface IDeviceInfo
    {
        string Id { get; }
        string Model { get; }
        Platform Platform { get; }
        string Version { get; }
        Version VersionNumber { get; }
    }
}

namespace Plugin.DeviceInfo
{
    using Plugin.DeviceInfo.Abstractions;

    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new StandInDeviceInfo();

        private sealed class StandInDeviceInfo : IDeviceInfo
        {
            private static readonly object Gate = new object();

            /// <summary>
            /// This id is a Guid kept in a file, not the Android ID the plug-in reads.
            /// </summary>
            public string Id
            {
                get
                {
                    lock (Gate)
                    {
                        var path = Path.Combine(PhoneState.AppDataDirectory, "device-id");
                        if (!File.Exists(path))
                            File.WriteAllText(path, Guid.NewGuid().ToString());
                        return File.ReadAllText(path).Trim();
                    }
                }
            }

            public string Model => PhoneState.DeviceModel;
            public Platform Platform => Platform.Android;
            public string Version => PhoneState.OsVersion;

            public Version VersionNumber =>
                System.Version.TryParse(Version.Contains('.') ? Version : Version + ".0", out var parsed) ? parsed : new Version(0, 0);
        }
    }
}
