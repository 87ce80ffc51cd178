/*
 * Thin wrapper over Xamarin.Essentials AppInfo and DeviceInfo that supplies version, platform and
 * model strings.
 */
using DravaRel.Utils.Services;
using Xamarin.Essentials;

namespace DravaRel.ViewModels.Services
{
    public class DeviceInfoService : IDeviceInfoService
    {
        public string GetAppVersion() => AppInfo.VersionString;

        /// <summary>
        /// Gives the version string, a space, and then the build string in parentheses.
        /// </summary>
        public string GetFullAppVersion() => $"{AppInfo.VersionString} ({AppInfo.BuildString})";

        public string GetPlatformName() => DeviceInfo.Platform.ToString();

        public string GetPlatformVersion() => DeviceInfo.VersionString;

        public string GetModel() => DeviceInfo.Model;
    }
}
