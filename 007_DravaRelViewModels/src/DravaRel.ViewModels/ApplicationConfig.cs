/*
 * Holds the application-wide configuration handed to view models: identity and access management
 * settings, optional PIN code timing, Piwik options, the user agent and the default HTTP request
 * headers. All values are fixed when the object is built.
 */
using System;
using System.Collections.Generic;
using DravaRel.Models.Config;
using DravaRel.Utils.Http;
using DravaRel.Utils.Piwik;

namespace DravaRel.ViewModels
{
    public class ApplicationConfig : IApplicationConfig
    {
        public ApplicationConfig(IIdentityAccessManagementConfig identityAccessManagement,
            IPincodeConfig? pincodes, IPiwikOptions piwikOptions, UserAgent userAgent,
            DefaultRequestHeaders defaultRequestHeaders)
        {
            IdentityAccessManagement =
                identityAccessManagement ?? throw new ArgumentNullException(nameof(identityAccessManagement));
            Pincode = pincodes;
            PiwikOptions = piwikOptions ?? throw new ArgumentNullException(nameof(piwikOptions));
            UserAgent = userAgent ?? throw new ArgumentNullException(nameof(userAgent));
            // Missing request headers fall back to a DefaultRequestHeaders built from a null
            // dictionary, so this property is never null, while a missing identity config, Piwik
            // options or user agent throws ArgumentNullException.
            DefaultRequestHeaders = defaultRequestHeaders ??
                                    new DefaultRequestHeaders((IDictionary<string, string>?) null);
        }

        public IIdentityAccessManagementConfig IdentityAccessManagement { get; }
        public IPincodeConfig? Pincode { get; }
        public IPiwikOptions PiwikOptions { get; }
        public UserAgent UserAgent { get; }
        public DefaultRequestHeaders DefaultRequestHeaders { get; }
    }
}
