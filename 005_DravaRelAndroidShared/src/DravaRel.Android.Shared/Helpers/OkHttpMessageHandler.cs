/*
 * Adapts AndroidClientHandler to IHttpMessageHandler by forwarding SendAsync and Dispose. It also
 * overrides proxy lookup to read the JVM's http.proxyHost and http.proxyPort system properties.
 */
using Java.Net;
using DravaRel.Utils.Http.Interfaces;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;
using System;
using Java.Lang;
using Xamarin.Android.Net;

namespace DravaRel.Android.Shared.Helpers
{
    public class NativeHttpMessageHandler : AndroidClientHandler, IHttpMessageHandler
    {
        Task<HttpResponseMessage> IHttpMessageHandler.SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            return SendAsync(request, cancellationToken);
        }

        void IHttpMessageHandler.Dispose(bool disposing)
        {
            Dispose(disposing);
        }

        /// <summary>
        /// Returns NoProxy when the destination is null, the host property is empty or missing, or
        /// the port does not parse as an int. For example, a port of "abc" fails TryParse and
        /// leaves NoProxy. Otherwise it builds an HTTP-type proxy for that host and port on a
        /// thread-pool task that honours the cancellation token.
        /// </summary>
        protected override async Task<Proxy> GetJavaProxy(Uri destination, CancellationToken cancellationToken)
        {
            Proxy proxy = Java.Net.Proxy.NoProxy;
            if (destination != null)
            {
                var proxyHost = JavaSystem.GetProperty("http.proxyHost");
                if (!string.IsNullOrEmpty(proxyHost) && int.TryParse(JavaSystem.GetProperty("http.proxyPort"), out int proxyPort))
                {
                    proxy = await Task.Run(() =>
                    {
                        var p = new Java.Net.InetSocketAddress(proxyHost, proxyPort);
                        var socksProxy = new Proxy(Java.Net.Proxy.Type.Http, p);
                        return socksProxy;
                    }, cancellationToken);
                }
            }
            return proxy;
        }
    }
}
