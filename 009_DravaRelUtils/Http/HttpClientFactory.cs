/*
 * Creates HttpClient instances that all share one message handler. Each client gets a 20-second
 * timeout, an optional base address, a User-Agent when one is set, a no-cache header and the
 * configured extra default headers. The public constructor derives the user agent from the client
 * name and device info and passes no extra headers; Create lets callers supply both. An
 * IHttpMessageHandler that is not already an HttpMessageHandler is wrapped in an adapter that
 * forwards sending and disposal.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DravaRel.Utils.Http.Interfaces;
using DravaRel.Utils.Piwik;
using Plugin.DeviceInfo.Abstractions;

namespace DravaRel.Utils.Http
{
    public class HttpClientFactory : IHttpClientFactory
    {
        public const string ClientName = "DravaRel";
        /// <summary>
        /// Every created client gets this timeout instead of HttpClient's default.
        /// </summary>
        private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(20);

        private readonly HttpMessageHandler messageHandler;
        private readonly DefaultRequestHeaders defaultRequestHeaders;

        public HttpClientFactory(IHttpMessageHandler httpMessageHandler, IDeviceInfo deviceInfo)
            : this(httpMessageHandler, ClientName.CreateUserAgent(deviceInfo), (DefaultRequestHeaders)null)
        {
        }

        private HttpClientFactory(IHttpMessageHandler httpMessageHandler, UserAgent userAgent, DefaultRequestHeaders defaultRequestHeaders)
        {
            if (httpMessageHandler == null)
            {
                throw new ArgumentNullException(nameof(httpMessageHandler));
            }

            messageHandler = httpMessageHandler.AsHttpMessageHandler();
            UserAgent = userAgent?.ToString();
            // A null header set is replaced with new DefaultRequestHeaders(null), so CreateClient
            // can call ApplyTo without a null check.
            this.defaultRequestHeaders = defaultRequestHeaders ?? new DefaultRequestHeaders(null);
        }

        public static HttpClientFactory Create(IHttpMessageHandler httpMessageHandler, UserAgent userAgent,
            DefaultRequestHeaders defaultRequestHeaders = null)
            => new HttpClientFactory(httpMessageHandler, userAgent, defaultRequestHeaders);

        public string UserAgent { get; }

        public HttpClient CreateClient(Uri baseAddress = null)
        {
            // With disposeHandler false, each client can be disposed without closing the shared
            // handler that later clients still use.
            var client = new HttpClient(messageHandler, disposeHandler: false)
            {
                Timeout = DefaultTimeout
            };

            if (baseAddress != null)
            {
                client.BaseAddress = baseAddress;
            }

            if (!string.IsNullOrWhiteSpace(UserAgent))
            {
                // TryAddWithoutValidation keeps an unusually formatted user-agent string from
                // throwing, as the validating Add could.
                client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", UserAgent);
            }
            client.DefaultRequestHeaders.TryAddWithoutValidation("Cache-Control", "no-cache");
            // Extra default headers are applied last, after User-Agent and Cache-Control.
            defaultRequestHeaders.ApplyTo(client.DefaultRequestHeaders);

            return client;
        }
    }

    public static class HttpMessageHandlerExtensions
    {
        public static HttpMessageHandler AsHttpMessageHandler(this IHttpMessageHandler handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }
            // Returns the handler itself when it already is an HttpMessageHandler, so no extra
            // layer is added.
            return handler as HttpMessageHandler ?? new HttpMessageHandlerAdapter(handler);
        }

        private sealed class HttpMessageHandlerAdapter : HttpMessageHandler
        {
            private readonly IHttpMessageHandler handler;

            public HttpMessageHandlerAdapter(IHttpMessageHandler handler)
            {
                this.handler = handler;
            }

            /// <summary>
            /// Forwards each send unchanged to the wrapped handler.
            /// </summary>
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
                => handler.SendAsync(request, cancellationToken);

            /// <summary>
            /// Passes the disposing flag to the wrapped handler before the base cleanup runs.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                handler.Dispose(disposing);
                base.Dispose(disposing);
            }
        }
    }
}
