/*
 * Keeps two HTTP clients, a plain one and one for authenticated calls, and picks one per request
 * depending on whether the token delegate yields a value; default headers are always applied to
 * both.
 */
using System;

namespace Magister.Api.Interface.Implementation
{
    public class HttpClientContainer : IHttpClientContainer
    {
        private readonly IMHttpClient client;
        private readonly IMHttpClient authClient;

        public HttpClientContainer(IMHttpClient client, IMHttpClient authClient)
        {
            this.client = client ?? throw new ArgumentNullException(nameof(client));
            this.authClient = authClient ?? throw new ArgumentNullException(nameof(authClient));
        }

        public IMHttpClient GetClient(Func<string> getIamAccesToken)
        {
            // The delegate is invoked here to test for a token and again inside SetBearerToken; a
            // null delegate or an empty token returns the plain client unchanged.
            if (!string.IsNullOrEmpty(getIamAccesToken?.Invoke()))
            {
              authClient.SetBearerToken(getIamAccesToken);

              return authClient;
            }

            return client;
        }

        public void SetDefaultHeaders(string appVersion)
        {
            authClient.SetDefaultHeaders(appVersion);
            client.SetDefaultHeaders(appVersion);
        }
    }
}
