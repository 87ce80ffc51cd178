// What the app hands to the device's other apps, as the host shows it: a URL that is no web page (mailto:, tel:,
// a downloaded file...) opened through Device.OpenUri or the Essentials launcher, and an activity started with an
// intent (a downloaded attachment handed to a viewer through the app chooser) print one line each. Web pages open
// in the host's Browser.
using System;
using Android.Content;
using Xamarin.Forms;

namespace Magister.Host
{
    public static class OtherApps
    {
        public static void Show(Action<string> print)
        {
            void Opened(string url)
            {
                if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    Device.BeginInvokeOnMainThread(() => print("[opened] " + url));
            }
            Device.UriOpened += (sender, uri) => Opened(uri.OriginalString);
            Plugins.PhoneState.UrlOpened += (sender, url) => Opened(url);
            Context.ActivityStarted += (sender, intent) =>
            {
                var view = intent.Target ?? intent; // a chooser lists the apps for the intent it holds
                Device.BeginInvokeOnMainThread(() => print("[opened] " + view.Action + " " + view.DataString + " " + view.Type));
            };
        }
    }
}
