using System;
using Newtonsoft.Json;

namespace Magister.Api.Model
{
    public class DiscoveryDocumentFile
    {
        public DiscoveryDocument Doc { get; }
        public DateTime LastChecked { get; private set; }

        public DiscoveryDocumentFile(DiscoveryDocument doc, DateTime lastChecked)
        {
            Doc = doc;
            LastChecked = lastChecked;
        }

        internal void IncreaseTTL(TimeSpan increase) => LastChecked += increase;
        internal bool IsExpired() => LastChecked.AddDays(1) < DateTime.Now;
    }

    public class DiscoveryDocument
    {
        [JsonProperty("issuer")]
        public string Issuer { get; set; }

        [JsonProperty("jwks_uri")]
        public string Jwks_uri { get; set; }

        [JsonProperty("authorization_endpoint")]
        public string AuthorizationEndpoint { get; set; }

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
