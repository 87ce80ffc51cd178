/*
 * A thin IBrowser implementation that forwards a URI or URL string and a launch mode to
 * Xamarin.Essentials Browser.OpenAsync, so callers can depend on an interface.
 */
using Magister.Core.Interfaces;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Magister.Core.Helper
{
    public class MBrowser : IBrowser
    {
        public async Task OpenAsync(Uri uri, BrowserLaunchMode browserLaunchMode)
        {
            await Browser.OpenAsync(uri, browserLaunchMode);
        }

        public async Task OpenAsync(string url, BrowserLaunchMode browserLaunchMode)
        {
            await Browser.OpenAsync(url, browserLaunchMode);
        }
    }
}
