/*
 * Disposable abstraction over HTTP calls in the shape of HttpClient: send, GET, DELETE, POST, PUT
 * and PATCH, plus user-agent and default-header setup and bearer-token configuration.
 */
namespace Magister.Api.Interface
{
    using global::System;
    using global::System.Net.Http;
    using global::System.Threading;
    using global::System.Threading.Tasks;

    public interface IMHttpClient : IDisposable
    {
        /// <summary>
        /// With HttpCompletionOption.ResponseHeadersRead the task can complete before the body is
        /// read, whereas ResponseContentRead waits for the whole body.
        /// </summary>
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, HttpCompletionOption completeOption, CancellationToken cancellationToken);
        Task<HttpResponseMessage> GetAsync(Uri requestUri);
        Task<HttpResponseMessage> DeleteAsync(Uri requestUri);
        Task<HttpResponseMessage> PostAsync(Uri requestUri, HttpContent content);
        Task<HttpResponseMessage> PutAsync(Uri requestUri, HttpContent content);
        Task<HttpResponseMessage> PatchAsync(Uri requestUri, HttpContent content);
        string GetUserAgent(string appVersion);
        void SetDefaultHeaders(string appVersion);
        /// <summary>
        /// Takes the token as a function rather than a string and returns an IMHttpClient, so the
        /// call can be chained.
        /// </summary>
        IMHttpClient SetBearerToken(Func<string> getIamAccesToken);
    }
}
