/*
 * Contract for an HTTP client that extends IHttpClient with a base address, an authorization
 * context and verbs that return the raw response. Their throwOnFailedStatusCode flag carries the
 * same name as the one taken by HandleHttpResponseMessage.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DravaRel.Utils.Auth;

namespace DravaRel.Utils.Http.Interfaces
{
    public interface IAuthHttpClient : IHttpClient
    {
        string UserAgent { get; }

        void SetBaseAddress(Uri baseAddress);

        /// <summary>
        /// Takes the discovery document, client id, scopes and current tokens. The optional
        /// callback is shaped to receive refreshed IAMTokens, so a caller can persist them.
        /// </summary>
        void SetAuthorizationContext(DiscoveryDocument discovery, string clientId, string scopes, IAMTokens tokens,
            Action<IAMTokens> onTokensRefreshed = null);

        Task<string> GetOrRefreshAccessTokenAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Full-control overload: HttpCompletionOption lets the caller choose whether the task
        /// completes after headers or after the whole body, and cancellation is passed explicitly.
        /// </summary>
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, HttpCompletionOption completeOption,
            CancellationToken cancellationToken, bool throwOnFailedStatusCode);

        Task<HttpResponseMessage> GetAsync(string requestUri, bool throwOnFailedStatusCode = true);

        Task<HttpResponseMessage> DeleteAsync(string requestUri, bool throwOnFailedStatusCode = true);

        Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content, bool throwOnFailedStatusCode = true);

        Task<HttpResponseMessage> PostAsync(Uri requestUri, HttpContent content, bool throwOnFailedStatusCode = true);

        Task<HttpResponseMessage> PutAsync(string requestUri, HttpContent content, bool throwOnFailedStatusCode = true);
    }
}
