/*
 * Reads the "location" query parameter of a link and parses it case-insensitively into an
 * AppLinkType, returning Unknown when the parameter is missing or fails to parse.
 */
using Magister.Core.Enums;
using Magister.Core.Helper;
using System;

namespace Magister.Core.Extension
{
    public static class AppLinkExtensions
    {
        const string LOCATIONKEY = "location";

        public static AppLinkType GetAppLinkType(this string url)
        {
            if (UrlHelper.GetQueryParameters(url).TryGetValue(LOCATIONKEY,out string locationString)
                && System.Enum.TryParse(locationString, true, out AppLinkType type))
            {
                return type;
            }

            return AppLinkType.Unknown;            
        }
    }
}
