/*
 * Reads the numeric id at the end of a response's Location header.
 */
using System.Net.Http;
using Magister.Api.Extensions;

namespace Magister.Api.Service.Helper
{
    public static class HttpResponseMessageExtension
    {
        /// <summary>
        /// Returns 0 when there is no Location header, when there are no segments, or when the last
        /// segment is not an int. E.g. a last segment of "42" gives 42.
        /// </summary>
        public static int GetIdFromLocationHeader(this HttpResponseMessage response)
        {
            int returnValue = 0;
            var segments = response.Headers.Location?.GetSegments();
            if (segments != null && segments.Length > 0)
            {
                int.TryParse(segments[segments.Length - 1], out returnValue);
            }
            return returnValue;

        }
    }
}
