/*
 * Form-encoded request bodies for two OAuth token calls: exchanging a refresh token for new tokens
 * at the token endpoint, and revoking a refresh token. Each nested type hands fixed name-value
 * pairs to FormUrlEncodedContent, so an instance can be set directly as HttpRequestMessage
 * content.
 */
using System.Collections.Generic;
using System.Net.Http;

namespace DravaRel.Utils.Auth
{
    public static class TokenContent
    {
        public class RefreshTokenContent : FormUrlEncodedContent
        {
            public RefreshTokenContent(string clientId, string refreshToken, string scopes)
                : base(Pairs(clientId, refreshToken, scopes))
            {
            }

            private static IEnumerable<KeyValuePair<string, string>> Pairs(string clientId, string refreshToken, string scopes)
            {
                yield return new KeyValuePair<string, string>("grant_type", "refresh_token");
                yield return new KeyValuePair<string, string>("refresh_token", refreshToken);
                yield return new KeyValuePair<string, string>("client_id", clientId);
                // When no scopes are given, the scope pair is left out entirely rather than sent
                // empty.
                if (!string.IsNullOrWhiteSpace(scopes))
                {
                    yield return new KeyValuePair<string, string>("scope", scopes);
                }
            }
        }

        public class RevokeContent : FormUrlEncodedContent
        {
            /// <summary>
            /// The token_type_hint pair tells the revocation endpoint that the token being revoked
            /// is a refresh token.
            /// </summary>
            public RevokeContent(string clientId, string refreshToken)
                : base(new[]
                {
                    new KeyValuePair<string, string>("token", refreshToken),
                    new KeyValuePair<string, string>("token_type_hint", "refresh_token"),
                    new KeyValuePair<string, string>("client_id", clientId)
                })
            {
            }
        }
    }
}
