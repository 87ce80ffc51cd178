// Stand-in for Xamarin.Essentials (not served): Browser, Launcher (URLs and files), Email, PhoneDialer and Share do what a phone
// would hand to another app; here each is recorded in Plugins.PhoneState (OpenedUrls/UrlOpened,
// DialledNumbers/NumberDialled, SharedTexts) for the host's text screen and for tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugins;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri), BrowserLaunchMode.SystemPreferred);
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode) => OpenAsync(new Uri(uri), launchMode);
        public static Task OpenAsync(Uri uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);

        /// <summary>
        /// The launch mode is ignored, and the URL is only recorded, never opened.
        /// </summary>
        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            PhoneState.RecordUrl(uri.AbsoluteUri);
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        /// <summary>
        /// True for any non-null URI here, while Xamarin.Essentials asks the system whether some
        /// app can open it.
        /// </summary>
        public static Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(uri != null);

        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task OpenAsync(Uri uri)
        {
            PhoneState.RecordUrl(uri.OriginalString);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(OpenFileRequest request)
        {
            PhoneState.RecordUrl(new Uri(System.IO.Path.GetFullPath(request.File.FullPath)).AbsoluteUri);
            return Task.CompletedTask;
        }
    }

    public class OpenFileRequest
    {
        public string Title { get; set; }
        public ReadOnlyFile File { get; set; }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; } = new List<string>();
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            var query = new List<string>();
            if (!string.IsNullOrEmpty(message?.Subject))
                query.Add("subject=" + Uri.EscapeDataString(message.Subject));
            if (!string.IsNullOrEmpty(message?.Body))
                query.Add("body=" + Uri.EscapeDataString(message.Body));
            var to = string.Join(",", message?.To ?? Enumerable.Empty<string>());
            PhoneState.RecordUrl("mailto:" + to + (query.Count > 0 ? "?" + string.Join("&", query) : string.Empty));
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
                throw new ArgumentNullException(nameof(number));
            PhoneState.RecordDial(number);
        }
    }

    public static class Share
    {
        public static Task RequestAsync(string text) => RequestAsync(text, null);

        /// <summary>
        /// The title is ignored; only the text is recorded.
        /// </summary>
        public static Task RequestAsync(string text, string title)
        {
            PhoneState.RecordShare(text);
            return Task.CompletedTask;
        }
    }

    public static class Clipboard
    {
        private static string text;

        public static bool HasText => !string.IsNullOrEmpty(text);

        public static Task SetTextAsync(string value)
        {
            text = value;
            return Task.CompletedTask;
        }

        public static Task<string> GetTextAsync() => Task.FromResult(text);
    }
}
