using System;
using System.Linq;

namespace Magister.Api.Extensions
{
    public static class UriExtensions
    {

        // This method normalizes slashed found in Absolute paths
        // e.g. "/path/" -> "path"
        public static string[] GetSegments(this Uri uri)
        {
            // Segments throws for relative URIs, so the original text is split instead. A leading
            // slash then yields an empty first element.
            return uri.IsAbsoluteUri
                ? uri.Segments.Select(s => s.Trim('/')).ToArray()
                : uri.OriginalString.Split('/');
        }
    }
}
