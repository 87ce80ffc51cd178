// The device's browser, as the host plays it: a page the app opens (Browser.OpenAsync, e.g. the sign-in page, or Device.OpenUri)
// is fetched through the device's proxy and shown as text; `type` fills its form fields, `tap` presses a
// button and posts the form. A redirect to a scheme other than http(s) (m6loapp://oauth2redirect/...) goes
// back to the app as Android would: a new intent for MainActivity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Magister.Host
{
    /// <summary>
    /// Holds one page at a time: Show replaces its inputs, buttons, form target, title and text,
    /// and Screen, Type and Tap read them. Navigate follows redirects itself, so a redirect to
    /// another scheme can be caught and passed to Redirected.
    /// </summary>
    public class Browser : IDisposable
    {
        private readonly HttpMessageInvoker http;
        /// <summary>
        /// Inputs in page order. Hidden ones are posted but never shown or typed into, and Secret
        /// ones are shown as asterisks.
        /// </summary>
        private readonly List<(string Name, string Value, string Label, bool Hidden, bool Secret)> fields = new List<(string, string, string, bool, bool)>();
        /// <summary>
        /// Name is null for a button without a name attribute; pressing it posts only the fields.
        /// </summary>
        private readonly List<(string Name, string Value, string Text)> buttons = new List<(string, string, string)>();
        private readonly EventHandler<string> onUrlOpened;
        private readonly EventHandler<Uri> onUriOpened;
        private Uri page, formAction;
        private string title, text;

        public Browser(string proxy)
        {
            // Automatic redirects are off because Navigate must see each Location header; cookies
            // are kept across this browser's requests.
            http = new HttpMessageInvoker(new DeviceHandler(proxy) { AllowAutoRedirect = false, UseCookies = true });
            // Pages are opened on the main thread, whichever thread raised the event.
            onUrlOpened = (sender, url) => Xamarin.Forms.Device.BeginInvokeOnMainThread(() => Open(url));
            Plugins.PhoneState.UrlOpened += onUrlOpened;
            onUriOpened = (sender, uri) => onUrlOpened(sender, uri.AbsoluteUri);
            Xamarin.Forms.Device.UriOpened += onUriOpened;
        }

        public void Dispose()
        {
            Plugins.PhoneState.UrlOpened -= onUrlOpened;
            Xamarin.Forms.Device.UriOpened -= onUriOpened;
        }

        public event Action<string> Redirected;

        public bool IsOpen => page != null;

        public void Close() => page = null;

        public string Screen()
        {
            // Requires an open page (IsOpen), since it reads page; the address is shown without
            // query or fragment.
            var lines = new List<string> { "[browser] " + page.GetLeftPart(UriPartial.Path), title, text };
            // An empty field shows its label in brackets, and a password shows one asterisk per
            // character, so "secret" becomes "******".
            lines.AddRange(fields.Where(f => !f.Hidden).Select(f => f.Label + ": " + (f.Value == "" ? "[" + f.Label + "]" : f.Secret ? new string('*', f.Value.Length) : f.Value)));
            lines.AddRange(buttons.Select(b => "[" + b.Text + "]"));
            return string.Join(Environment.NewLine, lines.Where(l => !string.IsNullOrWhiteSpace(l)));
        }

        public string Type(string field, string value)
        {
            // A field is found by name or label, ignoring case, and only among visible ones.
            var i = fields.FindIndex(f => !f.Hidden && (f.Name.Equals(field, StringComparison.OrdinalIgnoreCase) || f.Label.Equals(field, StringComparison.OrdinalIgnoreCase)));
            if (i < 0) return "no field \"" + field + "\" on the page";
            // Tuples are values, so the list entry is replaced by an updated copy; null means
            // success.
            fields[i] = (fields[i].Name, value, fields[i].Label, false, fields[i].Secret);
            return null;
        }

        public string Tap(string buttonText)
        {
            var button = buttons.FirstOrDefault(b => b.Text.Equals(buttonText, StringComparison.OrdinalIgnoreCase));
            // With no match, FirstOrDefault gives the default tuple, whose Text is null.
            if (button.Text == null) return "no button \"" + buttonText + "\" on the page";
            // Every field, hidden ones included, is posted together with the pressed button's name
            // and value.
            var form = fields.Select(f => new KeyValuePair<string, string>(f.Name, f.Value)).ToList();
            if (button.Name != null) form.Add(new KeyValuePair<string, string>(button.Name, button.Value));
            Navigate(new HttpRequestMessage(HttpMethod.Post, formAction) { Content = new FormUrlEncodedContent(form) });
            return null;
        }

        private void Open(string url)
        {
            if (Uri.TryCreate(url, UriKind.Absolute, out var uri) && (uri.Scheme == "http" || uri.Scheme == "https"))
                Navigate(new HttpRequestMessage(HttpMethod.Get, uri));
        }

        private void Navigate(HttpRequestMessage request)
        {
            // At most 10 requests per navigation; if all of them redirect, the loop ends and the
            // previously shown page stays.
            for (var hops = 0; hops < 10; hops++)
            {
                HttpResponseMessage response;
                try
                {
                    // Sent on the thread pool and waited for, so the send's continuations do not
                    // need the calling thread, which is blocked here.
                    response = Task.Run(() => http.SendAsync(request, CancellationToken.None)).GetAwaiter().GetResult();
                }
                catch (HttpRequestException e)
                {
                    Show(request.RequestUri, "Pagina niet bereikbaar", e.Message);
                    return;
                }
                var location = response.Headers.Location;
                if (location == null)
                {
                    var html = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    // The title is the first h1, else the title tag, else for an error status its
                    // code and reason, such as "404 Not Found".
                    Show(request.RequestUri, Tag(html, "h1") ?? Tag(html, "title") ?? (response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase), html);
                    return;
                }
                var next = location.IsAbsoluteUri ? location : new Uri(request.RequestUri, location);
                if (next.Scheme != "http" && next.Scheme != "https")
                {
                    // A redirect to another scheme, such as the app's callback, closes the page
                    // and passes the URL on exactly as sent.
                    page = null;
                    Redirected?.Invoke(next.OriginalString);
                    return;
                }
                // Every redirect is followed with GET, so a posted form body is not sent again.
                request = new HttpRequestMessage(HttpMethod.Get, next);
            }
        }

        private void Show(Uri uri, string pageTitle, string html)
        {
            page = uri;
            title = pageTitle;
            fields.Clear();
            buttons.Clear();
            // Labels are keyed by their for attribute; two labels with the same for make
            // ToDictionary throw.
            var labels = Regex.Matches(html, "<label for=\"([^\"]*)\">(.*?)</label>").ToDictionary(m => m.Groups[1].Value, m => Decode(m.Groups[2].Value));
            foreach (Match m in Regex.Matches(html, "<input ([^>]*)>"))
            {
                string Attr(string name) => Regex.Match(m.Groups[1].Value, name + "=\"([^\"]*)\"") is var a && a.Success ? Decode(a.Groups[1].Value) : null;
                var name = Attr("name");
                if (name != null)
                    fields.Add((name, Attr("value") ?? "", labels.TryGetValue(Attr("id") ?? name, out var label) ? label : name, Attr("type") == "hidden", Attr("type") == "password"));
            }
            foreach (Match m in Regex.Matches(html, "<button ([^>]*)>(.*?)</button>"))
            {
                var name = Regex.Match(m.Groups[1].Value, "name=\"([^\"]*)\"");
                var value = Regex.Match(m.Groups[1].Value, "value=\"([^\"]*)\"");
                buttons.Add((name.Success ? name.Groups[1].Value : null, value.Success ? Decode(value.Groups[1].Value) : "", Decode(m.Groups[2].Value)));
            }
            var action = Regex.Match(html, "<form [^>]*action=\"([^\"]*)\"");
            // Without an action the form posts back to the page itself; a relative action is
            // resolved against the page address.
            formAction = action.Success ? new Uri(uri, Decode(action.Groups[1].Value)) : uri;
            // Text is the paragraphs with inner tags stripped and entities decoded, one per line.
            text = string.Join(Environment.NewLine, Regex.Matches(html, "<p[^>]*>(.*?)</p>", RegexOptions.Singleline).Select(m => Decode(Regex.Replace(m.Groups[1].Value, "<[^>]*>", ""))));
        }

        private static string Tag(string html, string tag) => Regex.Match(html, "<" + tag + "[^>]*>(.*?)</" + tag + ">", RegexOptions.Singleline) is var m && m.Success ? Decode(m.Groups[1].Value) : null;

        private static string Decode(string s) => WebUtility.HtmlDecode(s);

        // The browser's own connection goes through the device's proxy, like the app's.
        private class DeviceHandler : Xamarin.Android.Net.AndroidClientHandler
        {
            private readonly Java.Net.Proxy proxy;

            public DeviceHandler(string address)
            {
                var separator = address.LastIndexOf(':');
                // Splits at the last colon into host and port; a port that is not a number makes
                // int.Parse throw.
                proxy = new Java.Net.Proxy(Java.Net.Proxy.Type.Http, new Java.Net.InetSocketAddress(address.Substring(0, separator), int.Parse(address.Substring(separator + 1))));
            }

            protected override Task<Java.Net.Proxy> GetJavaProxy(Uri destination, CancellationToken cancellationToken) => Task.FromResult(proxy);
        }
    }
}
