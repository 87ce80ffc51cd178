/*
 * Exposes the installed app's version string from Xamarin.Essentials as the Xamarin.Forms
 * IInfoService dependency.
 */
using Magister.Api.Interface;
using Magister.Droid.Helpers;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(InfoService))]
namespace Magister.Droid.Helpers
{
    public class InfoService : IInfoService
    {
        public string AppVersion => AppInfo.VersionString;
    }
}
