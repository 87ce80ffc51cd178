/*
 * Fetches two well-known metadata documents: the discovery document through the IHttpClient and
 * the web host metadata through the IAuthHttpClient.
 */
using DravaRel.Models.Entities;
using DravaRel.Utils.Auth;
using DravaRel.Utils.Http.Interfaces;
using System;
using System.Threading.Tasks;

namespace DravaRel.Models.Proxies
{
    public class WellKnownProxy : IWellKnownProxy 
    {
        private readonly IHttpClient http;
        private readonly IAuthHttpClient authHttpClient;

        /// <summary>
        /// Both clients are required; construction throws if either is null.
        /// </summary>
        public WellKnownProxy(IHttpClient http, IAuthHttpClient authHttpClient)
        {
            this.http = http ?? throw new ArgumentNullException(nameof(http));
            this.authHttpClient = authHttpClient ?? throw new ArgumentException(nameof(authHttpClient));
        }

        public Task<DiscoveryDocument> FetchDiscoveryDocumentAsync(string uri)
        {
            return this.http.GetAsync<DiscoveryDocument>(uri);
        }

        /// <summary>
        /// Unlike the discovery fetch, this request goes through the IAuthHttpClient.
        /// </summary>
        public async Task<WebHostMetadata> FetchWebHostMetadataAsync(string uri)
        {
            return await authHttpClient.GetAsync<WebHostMetadata>(uri);
        }
    }
}
