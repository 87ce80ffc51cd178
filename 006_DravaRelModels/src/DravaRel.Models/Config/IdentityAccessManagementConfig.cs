/*
 * Immutable implementation of the identity settings. The constructor rejects each null argument
 * with an ArgumentNullException that names it, and the get-only properties never change
 * afterwards. Empty strings pass these checks.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace DravaRel.Models.Config
{
    public class IdentityAccessManagementConfig : IIdentityAccessManagementConfig
    {
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "This is the intended behavior.")]
        public IdentityAccessManagementConfig(
            string schoolIdentifier,
            string issuer,
            string clientId,
            Uri redirectUri,
            string scope)
        {
            // Parameter names differ from the properties: schoolIdentifier fills Domain, issuer
            // fills Authority and scope fills Scopes. Note that redirectUri comes before scope in
            // the argument order.
            Domain = schoolIdentifier ?? throw new ArgumentNullException(nameof(schoolIdentifier));
            Authority = issuer ?? throw new ArgumentNullException(nameof(issuer));
            ClientId = clientId ?? throw new ArgumentNullException(nameof(clientId));
            RedirectUri = redirectUri ?? throw new ArgumentNullException(nameof(redirectUri));
            Scopes = scope ?? throw new ArgumentNullException(nameof(scope));
        }

        public string Domain { get; }

        public string Authority { get; }

        public string ClientId { get; }

        public Uri RedirectUri { get; }

        public string Scopes { get; }
    }
}
