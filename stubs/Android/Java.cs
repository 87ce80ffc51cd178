// Stand-in for Mono.Android (not served): Java.*, AndroidX.* and Xamarin.Android.Net members the app calls.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Java.Lang
{
    public interface ICharSequence
    {
        int Length();
    }

    public class Object { }

    public sealed class String : Object, ICharSequence
    {
        private readonly string value;
        public String(string value) { this.value = value ?? string.Empty; }
        public int Length() => value.Length;
        public override string ToString() => value;
    }

    public class Class
    {
        public System.Type Type { get; private set; }
        public static Class FromType(System.Type type) => new Class { Type = type };
    }

    // System properties of the stand-in device; the host sets http.proxyHost / http.proxyPort.
    public static class JavaSystem
    {
        private static readonly Dictionary<string, string> properties = new Dictionary<string, string>();

        public static string GetProperty(string key)
        {
            lock (properties) return properties.TryGetValue(key, out var value) ? value : null;
        }

        public static void SetProperty(string key, string value)
        {
            // Stores null values too; Java's System.setProperty throws NullPointerException for a
            // null key or value.
            lock (properties) properties[key] = value;
        }
    }
}

namespace Java.Net
{
    public class SocketAddress { }

    public class InetSocketAddress : SocketAddress
    {
        public InetSocketAddress(string hostName, int port) { HostName = hostName; Port = port; }
        public string HostName { get; }
        public int Port { get; }
    }

    public class Proxy
    {
        public enum Type { Direct, Http, Socks }

        public static Proxy NoProxy { get; } = new Proxy(Type.Direct, null);

        public Proxy(Type type, SocketAddress address) { ProxyType = type; Address = address; }
        public Type ProxyType { get; }
        public SocketAddress Address { get; }
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public string AbsolutePath { get; }

        public long FreeSpace
        {
            get
            {
                // Creates the directory and reports the space available to this user; Java's
                // getFreeSpace creates nothing and gives 0 for a path that does not exist.
                System.IO.Directory.CreateDirectory(AbsolutePath);
                return new System.IO.DriveInfo(AbsolutePath).AvailableFreeSpace;
            }
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class FileProvider
    {
        /// <summary>
        /// Uses only the authority and the bare file name; AndroidX maps the file through the
        /// provider's configured paths and throws IllegalArgumentException for a file outside them.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, Java.IO.File file) =>
            Android.Net.Uri.Parse("content://" + authority + "/" + Uri.EscapeDataString(System.IO.Path.GetFileName(file.AbsolutePath)));
    }
}

namespace AndroidX.ViewPager.Widget
{
    public class ViewPager : Android.Views.ViewGroup
    {
        public ViewPager(Android.Content.Context context) : base(context) { }

        public interface IOnPageChangeListener
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }
    }
}

namespace Xamarin.Android.Net
{
    // The stand-in device has no network of its own: like a phone behind an HTTP proxy, every request goes
    // as plain HTTP to the proxy that GetJavaProxy names, with the original host kept in the Host header.
    public class AndroidClientHandler : HttpClientHandler
    {
        private static readonly HttpMessageInvoker transport = new HttpMessageInvoker(new SocketsHttpHandler { AllowAutoRedirect = false, UseProxy = false, UseCookies = false });

        protected virtual Task<Java.Net.Proxy> GetJavaProxy(Uri destination, CancellationToken cancellationToken) => Task.FromResult(Java.Net.Proxy.NoProxy);

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            for (var redirects = 0; ; redirects++)
            {
                var destination = request.RequestUri;
                var proxy = await GetJavaProxy(destination, cancellationToken).ConfigureAwait(false);
                // A proxy without an address, such as NoProxy, fails the request here, whereas
                // Xamarin.Android connects directly when GetJavaProxy returns NoProxy.
                if (!(proxy.Address is Java.Net.InetSocketAddress address))
                {
                    throw new HttpRequestException("No network: the device has no proxy for " + destination.Host);
                }
                request.Headers.Host = destination.IsDefaultPort ? destination.Host : destination.Authority;
                request.RequestUri = new UriBuilder(destination) { Scheme = "http", Host = address.HostName, Port = address.Port }.Uri;
                if (UseCookies && CookieContainer.GetCookieHeader(destination) is string cookies && cookies.Length > 0)
                {
                    request.Headers.Remove("Cookie");
                    request.Headers.Add("Cookie", cookies);
                }
                var response = await transport.SendAsync(request, cancellationToken).ConfigureAwait(false);
                request.RequestUri = destination;
                if (UseCookies && response.Headers.TryGetValues("Set-Cookie", out var setCookies))
                {
                    foreach (var cookie in setCookies) CookieContainer.SetCookies(destination, cookie);
                }
                var location = response.Headers.Location;
                if (!AllowAutoRedirect || location == null || (int)response.StatusCode < 300 || (int)response.StatusCode > 399 || redirects >= MaxAutomaticRedirections)
                {
                    response.RequestMessage = request;
                    return response;
                }
                var next = location.IsAbsoluteUri ? location : new Uri(destination, location);
                if (next.Scheme != "http" && next.Scheme != "https")
                {
                    return response;
                }
                response.Dispose();
                request = new HttpRequestMessage(HttpMethod.Get, next);
            }
        }
    }
}
