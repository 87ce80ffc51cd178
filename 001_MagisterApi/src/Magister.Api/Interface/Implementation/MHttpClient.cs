/*
 * An HttpClient subclass with a 20-second timeout that adds a device-based User-Agent and fixed
 * API headers, keeps a Bearer authorization header in step with a token delegate, and exposes
 * PATCH and the other verbs through IMHttpClient. HttpClientContainer calls SetBearerToken on the
 * authenticated instance each time it hands that instance out, so the header follows the current
 * token.
 */
using Magister.Api.Helper;
using Plugin.DeviceInfo.Abstractions;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Magister.Api.Interface.Implementation
{
    public class MHttpClient : HttpClient, IMHttpClient
    {
        internal readonly IDeviceInfo deviceInfo;

        public MHttpClient(IDeviceInfo info)
        {
            deviceInfo = info ?? throw new ArgumentNullException(nameof(info));
            SetupTimeouts();
        }

        /// <summary>
        /// Lets a subclass supply its own message handler; the device info check and timeout are
        /// the same as in the public constructor.
        /// </summary>
        protected MHttpClient(IDeviceInfo info, HttpMessageHandler handler) : base(handler)
        {
            deviceInfo = info ?? throw new ArgumentNullException(nameof(info));
            SetupTimeouts();
        }

        /// <summary>
        /// Example: with app version "3.0" the result is UserAgentName followed by "/3.0 (" and
        /// then the device model, platform and version, closed by ")".
        /// </summary>
        public string GetUserAgent(string appVersion)
            => $"{Constants.UserAgentName}/{appVersion} ({deviceInfo.Model}; {deviceInfo.Platform} {deviceInfo.Version})";

        public void SetDefaultHeaders(string appVersion)
        {
          // Each call appends to DefaultRequestHeaders with Add rather than replacing, so calling
          // it again on the same instance adds the values a second time.
          DefaultRequestHeaders.Add("User-Agent", GetUserAgent(appVersion));
          DefaultRequestHeaders.Add("Cache-Control", "no-cache");
          DefaultRequestHeaders.Add("X-API-Client-ID", "CLIENT_ID_PLACEHOLDER");
          DefaultRequestHeaders.Add("API-Version", "1.0");
        }

        public IMHttpClient SetBearerToken(Func<string> getIamAccesToken)
        {
            string accessToken = getIamAccesToken?.Invoke();

            if (!string.IsNullOrEmpty(accessToken))
            {
                // The header is rebuilt only when none exists or its parameter differs from the
                // new token by ordinal comparison, so repeated calls with the same token leave it
                // untouched.
                if ((DefaultRequestHeaders.Authorization == null) || (!DefaultRequestHeaders.Authorization.Parameter.Equals(accessToken, StringComparison.Ordinal)))
                {
                    DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                }
            }
            else
            {                
                // A null delegate or an empty token removes authorization, so later requests from
                // this instance go out without it.
                DefaultRequestHeaders.Authorization = null; 
            }

            // Returns the same instance so the call can be chained, as GetClient does indirectly.
            return this;
        }

        public async Task<HttpResponseMessage> PatchAsync(Uri requestUri, HttpContent content)
        {
            // Built by hand from an HttpMethod named "PATCH" and sent through SendAsync, so
            // default headers and the timeout apply as for any other verb.
            var request = new HttpRequestMessage(new HttpMethod("PATCH"), requestUri)
            {
                Content = content
            };
            return await SendAsync(request);
        }

        private void SetupTimeouts()
        {
          // Applies to every request sent by this instance, including PatchAsync.
          Timeout = TimeSpan.FromSeconds(20);
        }

        // Ensure we can use these public methods using the interface
        Task<HttpResponseMessage> IMHttpClient.SendAsync(HttpRequestMessage request, HttpCompletionOption completeOption, CancellationToken cancellationToken)
          => SendAsync(request, completeOption, cancellationToken);
        Task<HttpResponseMessage> IMHttpClient.GetAsync(Uri requestUri)
            => GetAsync(requestUri);
        Task<HttpResponseMessage> IMHttpClient.DeleteAsync(Uri requestUri)
            => DeleteAsync(requestUri);
        Task<HttpResponseMessage> IMHttpClient.PostAsync(Uri requestUri, HttpContent content)
            => PostAsync(requestUri, content);
        Task<HttpResponseMessage> IMHttpClient.PutAsync(Uri requestUri, HttpContent content)
            => PutAsync(requestUri, content);
    }
}
