/*
 * Uses two clients. The authenticated one reads UserInfo from the given endpoint. The plain
 * IHttpClient posts a RevokeContent, built from the client id and refresh token, to the revoke
 * endpoint.
 */
using System;
using System.Threading.Tasks;
using DravaRel.Utils.Auth;
using DravaRel.Utils.Http.Interfaces;
using static DravaRel.Utils.Auth.TokenContent;

namespace DravaRel.Models.Proxies
{
    public class IamProxy : IIamProxy
    {
        private readonly IAuthHttpClient authHttpClient;
        private readonly IHttpClient httpClient;

        public IamProxy(IAuthHttpClient authHttpClient,IHttpClient httpClient)
        {
            this.authHttpClient = authHttpClient ?? throw new ArgumentNullException(nameof(authHttpClient));
            this.httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        }

        public async Task<UserInfo> GetUserInfo(string userInfoEndpoint)
        {
            return await authHttpClient.GetAsync<UserInfo>(userInfoEndpoint);
        }

        public async Task RevokeToken(string clientId, string revokeEnpoint, string refreshToken)
        {
            // The response is awaited only so that failures reach the caller; its content is
            // discarded.
            await httpClient
                .PostAsync<System.Net.Http.HttpResponseMessage>(revokeEnpoint, new RevokeContent(clientId, refreshToken));
        }
    }
}
