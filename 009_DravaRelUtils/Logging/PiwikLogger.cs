/*
 * Logging facade over IPiwikAnalytics. Errors and named events become analytics events, pages
 * become page hits, and school host, app name and user type are set as three custom dimensions
 * sent with later hits. Extra keys are attached to the caller's properties through the ToCopy and
 * With helpers.
 */
using System;
using System.Collections.Generic;
using DravaRel.Utils.Extensions;
using DravaRel.Utils.Piwik;

namespace DravaRel.Utils.Logging
{
    public class PiwikLogger
    {
        /// <summary>
        /// Dimension ids; the analytics class sends them as dimension1, dimension2 and dimension3
        /// on each hit.
        /// </summary>
        public const int SchoolHostDimension = 1;
        public const int AppNameDimension = 2;
        public const int UserTypeDimension = 3;

        private readonly IPiwikAnalytics analytics;

        public PiwikLogger(IPiwikAnalytics analytics)
        {
            this.analytics = analytics ?? throw new ArgumentNullException(nameof(analytics));
        }

        public void TrackError(Exception ex, IDictionary<string, string> properties = null)
        {
            if (ex == null)
            {
                return;
            }

            // Category is "Error", action is the short type name, and the properties gain the
            // message and the full type name. Example: an InvalidOperationException gets action
            // "InvalidOperationException" and exception "System.InvalidOperationException".
            var values = properties.ToCopy()
                .With("message", ex.Message ?? string.Empty)
                .With("exception", ex.GetType().FullName);
            analytics.TrackEvent("Error", ex.GetType().Name, values);
        }

        public void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            // A blank name is dropped without tracking.
            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }
            analytics.TrackEvent("Event", name, properties.ToCopy());
        }

        public void TrackPage(string title, string path, IDictionary<string, string> properties = null)
        {
            // The title falls back to the path, then to an empty string.
            analytics.TrackPage(title ?? path ?? string.Empty, path ?? string.Empty, properties.ToCopy());
        }

        public void SetSchoolHost(string schoolHost, string appName, string userType)
        {
            // With the analytics class, an empty or null value removes the dimension from later
            // hits.
            analytics.SetCustomDimension(SchoolHostDimension, schoolHost);
            analytics.SetCustomDimension(AppNameDimension, appName);
            analytics.SetCustomDimension(UserTypeDimension, userType);
        }
    }
}
