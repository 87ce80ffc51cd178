/*
 * Newtonsoft.Json model of an OpenID Connect discovery document. Each property maps one snake_case
 * key to a string, so a parsed document yields the issuer, the key-set location and the endpoint
 * addresses. A key absent from the JSON leaves its property null.
 */
using Newtonsoft.Json;

namespace DravaRel.Utils.Auth
{
    public class DiscoveryDocument
    {
        [JsonProperty("issuer")]
        public string Issuer { get; set; }

        [JsonProperty("jwks_uri")]
        public string Jwks_uri { get; set; }

        [JsonProperty("authorization_endpoint")]
        public string AuthorizationEndpoint { get; set; }

        /// <summary>
        /// AuthHttpClient refreshes tokens only when this value is non-empty, and it posts the
        /// refresh form to this address.
        /// </summary>
        [JsonProperty("token_endpoint")]
        public string TokenEndpoint { get; set; }

        [JsonProperty("userinfo_endpoint")]
        public string UserinfoEndpoint { get; set; }

        [JsonProperty("end_session_endpoint")]
        public string EndSessionEndpoint { get; set; }

        [JsonProperty("check_session_iframe")]
        public string CheckSessionIframe { get; set; }

        [JsonProperty("revocation_endpoint")]
        public string RevocationEndpoint { get; set; }

        [JsonProperty("introspection_endpoint")]
        public string IntrospectionEndpoint { get; set; }
    }
}
