using System;
using System.Diagnostics.CodeAnalysis;

namespace DravaRel.Models.Config
{
    public class IdentityAccessManagementConfig : IIdentityAccessManagementConfig
    {
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "This is the intended behavior.")]
        public IdentityAccessManagementConfig(
            string domain,
            string authority,
            string clientId,
            Uri redirectUri,
            string scopes)
        {
            Domain = domain ?? throw new ArgumentNullException(nameof(domain));
            Authority = authority ?? throw new ArgumentNullException(nameof(authority));
            ClientId = clientId ?? throw new ArgumentNullException(nameof(clientId));
            RedirectUri = redirectUri ?? throw new ArgumentNullException(nameof(redirectUri));
            Scopes = scopes ?? throw new ArgumentNullException(nameof(scopes));
        }

        public string Domain { get; }

        public string Authority { get; }

        public string ClientId { get; }

        public Uri RedirectUri { get; }

        public string Scopes { get; }
    }
}
