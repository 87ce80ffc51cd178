/*
 * Reads the id and path of a created resource from a response's Location header, which must be
 * set.
 */
using System;
using System.Linq;
using System.Net.Http.Headers;

namespace DravaRel.Models.Extensions
{
    public static class ProxyExtensions
    {
        public static (int, string) StripIdAndSelfLinkFromHeaders(this HttpResponseHeaders headers)
        {
            // Example: a relative "/api/items/42" gives (42, "/api/items/42"); an absolute Uri
            // yields its AbsolutePath instead, and a non-numeric or empty last segment leaves id
            // 0.
            if (headers.Location.IsAbsoluteUri)
            {
                var uri = headers.Location;
                int.TryParse(uri.Segments.LastOrDefault(), out var id);

                return (id, uri.AbsolutePath);
            }
            else
            {
                var uri = headers.Location.OriginalString;
                int.TryParse(uri.Split('/').LastOrDefault(), out var id);

                return (id, uri);
            }
        }
    }
}
