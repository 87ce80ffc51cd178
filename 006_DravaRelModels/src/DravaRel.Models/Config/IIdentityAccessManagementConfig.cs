/*
 * Read-only identity settings: a domain, an authority, a client id, a scopes string and a redirect
 * URI.
 */
using System;

namespace DravaRel.Models.Config
{
    public interface IIdentityAccessManagementConfig
    {
        string Domain { get; }

        string Authority { get; }

        string ClientId { get; }

        string Scopes { get; }

        Uri RedirectUri { get; }
    }
}
