/*
 * HTTP client that attaches a bearer access token to requests and keeps that token fresh. Callers
 * set a base address for relative URIs and an authorization context made of a discovery document,
 * client id, scopes, tokens and a callback. Without tokens, requests go out unauthenticated.
 * Before sending, an access token within 30 seconds of expiry is refreshed through the token
 * endpoint. A 401 response triggers one refresh and one retry with a newly built request. Mutable
 * fields are read and written under one lock, and a separate async semaphore lets only one refresh
 * run at a time, so concurrent callers reuse a refresh that just finished.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using DravaRel.Utils.Auth;
using DravaRel.Utils.Http.Interfaces;
using DravaRel.Utils.Http.ServiceExceptions;
using Newtonsoft.Json;
using static DravaRel.Utils.Auth.TokenContent;

namespace DravaRel.Utils.Http
{
    public class AuthHttpClient : IAuthHttpClient, IDisposable
    {
        /// <summary>
        /// Tokens count as expired this long before their stated expiry, so a token is not sent
        /// just as it lapses.
        /// </summary>
        private static readonly TimeSpan ExpiryMargin = TimeSpan.FromSeconds(30);

        private readonly IHttpClientFactory httpClientFactory;
        private readonly JsonSerializerSettings serializerSettings;
        /// <summary>
        /// Serialises refreshes across awaits, which padlock cannot be held over; padlock only
        /// guards short field reads and writes.
        /// </summary>
        private readonly SemaphoreSlim refreshLock = new SemaphoreSlim(1, 1);
        private readonly object padlock = new object();

        /// <summary>
        /// Created lazily by Client and cleared by Dispose; the next access after Dispose creates a
        /// new instance.
        /// </summary>
        private HttpClient client;
        private Uri baseAddress;
        private DiscoveryDocument discovery;
        private string clientId;
        private string scopes;
        private IAMTokens tokens;
        private Action<IAMTokens> onTokensRefreshed;

        public AuthHttpClient(IHttpClientFactory httpClientFactory, JsonSerializerSettings serializerSettings)
        {
            this.httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
            this.serializerSettings = serializerSettings ?? throw new ArgumentNullException(nameof(serializerSettings));
        }

        public string UserAgent => httpClientFactory.UserAgent;

        private HttpClient Client
        {
            get
            {
                lock (padlock)
                {
                    // Creating the client under the lock yields a single instance even when it is
                    // first requested concurrently.
                    return client ?? (client = httpClientFactory.CreateClient());
                }
            }
        }

        public void SetBaseAddress(Uri baseAddress)
        {
            lock (padlock)
            {
                this.baseAddress = baseAddress;
            }
        }

        /// <summary>
        /// Replaces the whole context in one locked step, so readers never see a mix of old and new
        /// values. Passing null tokens makes later requests go out without authorization.
        /// </summary>
        public void SetAuthorizationContext(DiscoveryDocument discovery, string clientId, string scopes, IAMTokens tokens,
            Action<IAMTokens> onTokensRefreshed)
        {
            lock (padlock)
            {
                this.discovery = discovery;
                this.clientId = clientId;
                this.scopes = scopes;
                this.tokens = tokens;
                // Invoked after each successful refresh with the new tokens.
                this.onTokensRefreshed = onTokensRefreshed;
            }
        }

        /// <summary>
        /// Throws UnauthorizedException when no tokens are set. Returns the stored token while it
        /// has more than 30 seconds left; otherwise waits for a refresh and returns the new token.
        /// </summary>
        public async Task<string> GetOrRefreshAccessTokenAsync(CancellationToken cancellationToken)
        {
            var current = CurrentTokens;
            if (current == null)
            {
                throw new UnauthorizedException("Geen autorisatiecontext ingesteld");
            }

            if (!current.IsExpired(ExpiryMargin))
            {
                return current.AccessToken;
            }

            return (await RefreshTokensAsync(current, cancellationToken).ConfigureAwait(false)).AccessToken;
        }

        #region IHttpClient

        /// <summary>
        /// Each call passes a request factory rather than a request, so a 401 retry can build a
        /// fresh message.
        /// </summary>
        public Task<T> GetAsync<T>(string uri) where T : class
            => SendAndDeserializeAsync<T>(() => new HttpRequestMessage(HttpMethod.Get, CreateUri(uri)));

        /// <summary>
        /// The captured content object is attached again if the request is rebuilt for a retry.
        /// </summary>
        public Task<T> PostAsync<T>(string uri, HttpContent content) where T : class
            => SendAndDeserializeAsync<T>(() => new HttpRequestMessage(HttpMethod.Post, CreateUri(uri)) { Content = content });

        public Task<T> PostDataAsync<T>(string uri, object data) where T : class
            => SendAndDeserializeAsync<T>(() => new HttpRequestMessage(HttpMethod.Post, CreateUri(uri)) { Content = MHttpClient.ToJsonContent(data, serializerSettings) });

        public Task<T> PutDataAsync<T>(string uri, object data) where T : class
            => SendAndDeserializeAsync<T>(() => new HttpRequestMessage(HttpMethod.Put, CreateUri(uri)) { Content = MHttpClient.ToJsonContent(data, serializerSettings) });

        public Task<T> PatchDataAsync<T>(string uri, HttpContent content) where T : class
            => SendAndDeserializeAsync<T>(() => new HttpRequestMessage(new HttpMethod("PATCH"), CreateUri(uri)) { Content = content });

        public Task<T> DeleteAsync<T>(string uri) where T : class
            => SendAndDeserializeAsync<T>(() => new HttpRequestMessage(HttpMethod.Delete, CreateUri(uri)));

        #endregion

        public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, HttpCompletionOption completeOption,
            CancellationToken cancellationToken, bool throwOnFailedStatusCode)
        {
            // The caller's request is used for the first attempt, and a retry after 401 sends a
            // clone, because an HttpRequestMessage can be sent only once.
            var first = true;
            return SendWithRefreshAsync(() =>
            {
                var message = first ? request : Clone(request);
                first = false;
                // Relative request URIs are resolved against the base address on each attempt;
                // absolute ones with a host pass through.
                message.RequestUri = CreateUri(message.RequestUri.OriginalString);
                return message;
            }, completeOption, cancellationToken, throwOnFailedStatusCode);
        }

        public Task<HttpResponseMessage> GetAsync(string requestUri, bool throwOnFailedStatusCode = true)
            => SendWithRefreshAsync(() => new HttpRequestMessage(HttpMethod.Get, CreateUri(requestUri)),
                HttpCompletionOption.ResponseContentRead, CancellationToken.None, throwOnFailedStatusCode);

        public Task<HttpResponseMessage> DeleteAsync(string requestUri, bool throwOnFailedStatusCode = true)
            => SendWithRefreshAsync(() => new HttpRequestMessage(HttpMethod.Delete, CreateUri(requestUri)),
                HttpCompletionOption.ResponseContentRead, CancellationToken.None, throwOnFailedStatusCode);

        public Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content, bool throwOnFailedStatusCode = true)
            => SendWithRefreshAsync(() => new HttpRequestMessage(HttpMethod.Post, CreateUri(requestUri)) { Content = content },
                HttpCompletionOption.ResponseContentRead, CancellationToken.None, throwOnFailedStatusCode);

        /// <summary>
        /// A null Uri becomes a null string, which CreateUri rejects with ArgumentException.
        /// </summary>
        public Task<HttpResponseMessage> PostAsync(Uri requestUri, HttpContent content, bool throwOnFailedStatusCode = true)
            => PostAsync(requestUri?.OriginalString, content, throwOnFailedStatusCode);

        public Task<HttpResponseMessage> PutAsync(string requestUri, HttpContent content, bool throwOnFailedStatusCode = true)
            => SendWithRefreshAsync(() => new HttpRequestMessage(HttpMethod.Put, CreateUri(requestUri)) { Content = content },
                HttpCompletionOption.ResponseContentRead, CancellationToken.None, throwOnFailedStatusCode);

        private async Task<T> SendAndDeserializeAsync<T>(Func<HttpRequestMessage> createRequest) where T : class
        {
            var response = await SendWithRefreshAsync(createRequest, HttpCompletionOption.ResponseContentRead,
                CancellationToken.None, true).ConfigureAwait(false);
            // Always requests failure handling with throwOnFailedStatusCode true, then
            // deserialises the body with the same settings used for outgoing JSON.
            return await response.DeserializeHttpResponseMessage<T>(serializerSettings).ConfigureAwait(false);
        }

        private async Task<HttpResponseMessage> SendWithRefreshAsync(Func<HttpRequestMessage> createRequest,
            HttpCompletionOption completeOption, CancellationToken cancellationToken, bool throwOnFailedStatusCode)
        {
            // No stored tokens means an unauthenticated request; with tokens, an expired access
            // token is refreshed before the first send.
            var accessToken = CurrentTokens == null ? null : await GetOrRefreshAccessTokenAsync(cancellationToken).ConfigureAwait(false);

            var response = await SendOnceAsync(createRequest(), accessToken, completeOption, cancellationToken).ConfigureAwait(false);
            // Retries at most once. A 401, when a refresh token and token endpoint are available,
            // disposes the first response, refreshes and sends a newly built request. A second 401
            // is passed on as is.
            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized && CanRefresh)
            {
                response.Dispose();
                // Passing the rejected token lets RefreshTokensAsync skip the network call when
                // another caller has already replaced it.
                var refreshed = await RefreshTokensAsync(CurrentTokens, cancellationToken, accessToken).ConfigureAwait(false);
                response = await SendOnceAsync(createRequest(), refreshed.AccessToken, completeOption, cancellationToken).ConfigureAwait(false);
            }

            return await response.HandleHttpResponseMessage(throwOnFailedStatusCode).ConfigureAwait(false);
        }

        private Task<HttpResponseMessage> SendOnceAsync(HttpRequestMessage request, string accessToken,
            HttpCompletionOption completeOption, CancellationToken cancellationToken)
        {
            // Without a token, the request keeps whatever Authorization header it already carries.
            if (!string.IsNullOrEmpty(accessToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            }
            return Client.SendAsync(request, completeOption, cancellationToken);
        }

        private IAMTokens CurrentTokens
        {
            get
            {
                lock (padlock)
                {
                    return tokens;
                }
            }
        }

        private bool CanRefresh
        {
            get
            {
                lock (padlock)
                {
                    // A refresh needs stored tokens with a refresh token and a discovery document
                    // with a token endpoint; if any is missing, the 401 retry is skipped.
                    return tokens != null && !string.IsNullOrEmpty(tokens.RefreshToken)
                           && !string.IsNullOrEmpty(discovery?.TokenEndpoint);
                }
            }
        }

        /// <summary>
        /// The expired and rejectedAccessToken arguments record what the caller saw. After waiting
        /// on the semaphore, the method can then tell whether another refresh already ran.
        /// </summary>
        private async Task<IAMTokens> RefreshTokensAsync(IAMTokens expired, CancellationToken cancellationToken, string rejectedAccessToken = null)
        {
            await refreshLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                DiscoveryDocument currentDiscovery;
                string currentClientId;
                string currentScopes;
                IAMTokens current;
                Action<IAMTokens> callback;
                // Takes one consistent snapshot of the context, so the network call below runs
                // without holding padlock.
                lock (padlock)
                {
                    currentDiscovery = discovery;
                    currentClientId = clientId;
                    currentScopes = scopes;
                    current = tokens;
                    callback = onTokensRefreshed;
                }

                // With a rejected token, a different current access token means someone refreshed;
                // otherwise a different tokens instance means the same. When two requests both see
                // an expired token, the first refreshes and the second finds a new, unexpired
                // instance and returns it without a second call.
                var alreadyRefreshed = rejectedAccessToken != null
                    ? current?.AccessToken != rejectedAccessToken
                    : !ReferenceEquals(current, expired);
                if (current != null && alreadyRefreshed && !current.IsExpired(ExpiryMargin))
                {
                    return current;
                }

                // With nothing to refresh with, the session is treated as ended.
                if (current == null || string.IsNullOrEmpty(current.RefreshToken) || string.IsNullOrEmpty(currentDiscovery?.TokenEndpoint))
                {
                    throw new UnauthorizedException("Sessie verlopen");
                }

                IAMTokens refreshed;
                // Posts the refresh form to the token endpoint through the same HttpClient,
                // without a bearer header.
                using (var request = new HttpRequestMessage(HttpMethod.Post, currentDiscovery.TokenEndpoint)
                {
                    Content = new RefreshTokenContent(currentClientId, current.RefreshToken, currentScopes)
                })
                using (var response = await Client.SendAsync(request, cancellationToken).ConfigureAwait(false))
                {
                    // Reads the body before the status check, so a failure can carry it inside the
                    // ServiceException.
                    var content = response.Content == null ? string.Empty : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new UnauthorizedException($"Verversen van het token mislukt ({(int)response.StatusCode})",
                            new ServiceException(content, response, content));
                    }

                    // Reads the response as a flat string dictionary; IAMTokens then requires
                    // access_token and computes the expiry from expires_in.
                    var values = JsonConvert.DeserializeObject<Dictionary<string, string>>(content);
                    refreshed = new IAMTokens(values);
                    // When the response has no new refresh token, the old one is kept alongside
                    // the new access token and expiry, so later refreshes still work.
                    if (refreshed.RefreshToken == null)
                    {
                        refreshed = new IAMTokens(refreshed.AccessToken, current.RefreshToken, refreshed.ExpiryDate);
                    }
                }

                // Stored before the callback runs, so the callback can see the new tokens through
                // this client.
                lock (padlock)
                {
                    tokens = refreshed;
                }
                // Runs while the semaphore is still held, on the refreshing caller's path. An
                // exception here reaches that caller after the tokens are already stored.
                callback?.Invoke(refreshed);
                return refreshed;
            }
            finally
            {
                refreshLock.Release();
            }
        }

        private Uri CreateUri(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri))
            {
                throw new ArgumentException("Geen uri opgegeven", nameof(uri));
            }

            if (Uri.TryCreate(uri, UriKind.Absolute, out var absolute) && !string.IsNullOrEmpty(absolute.Host))
            {
                return absolute;
            }

            Uri currentBase;
            lock (padlock)
            {
                currentBase = baseAddress;
            }

            if (currentBase == null)
            {
                throw new InvalidOperationException($"Geen basisadres ingesteld voor '{uri}'");
            }
            return new Uri(currentBase, uri);
        }

        /// <summary>
        /// Copies the method, URI, version and headers, and shares the same content object. The
        /// Authorization header is left out, so SendOnceAsync sets the refreshed token.
        /// </summary>
        private static HttpRequestMessage Clone(HttpRequestMessage request)
        {
            var clone = new HttpRequestMessage(request.Method, request.RequestUri)
            {
                Content = request.Content,
                Version = request.Version
            };
            foreach (var header in request.Headers)
            {
                if (header.Key != "Authorization")
                {
                    clone.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            return clone;
        }

        /// <summary>
        /// Disposes only the lazily created HttpClient. HttpClientFactory builds clients with
        /// disposeHandler false, so the shared handler is not disposed here.
        /// </summary>
        public void Dispose()
        {
            lock (padlock)
            {
                client?.Dispose();
                client = null;
            }
        }
    }
}
