/*
 * Derives the accounts authority URL from the host of a base URL.
 */
using System;
using System.Linq;

namespace Magister.Api.Helper
{
    public static class IAMSettings
    {
        public static string GetAuthorityUrl(string baseUrl)
        {
            if (!string.IsNullOrWhiteSpace(baseUrl))
            {
                var uri = new Uri(baseUrl);
                var host = uri.Host;
                var hostParts = host.Split('.');
                var newHostParts = hostParts.Skip(1);
                var joined = string.Join(".", newHostParts.Prepend("https://accounts"));
                return joined;
            }
            // With no usable base URL, the fixed default accounts host is returned.
            return Uri.UriSchemeHttps + Uri.SchemeDelimiter + "accounts.schoolportal.example";
        }
    }
}
