/*
 * Pairs a DiscoveryDocument with the time it was last checked and decides expiry from that time.
 */
using System;
using DravaRel.Utils.Auth;

namespace Magister.Api.Model
{
    public class DiscoveryDocumentFile
    {
        public DiscoveryDocument Doc { get; }
        public DateTime LastChecked { get; private set; }

        public DiscoveryDocumentFile(DiscoveryDocument doc, DateTime lastChecked)
        {
            Doc = doc;
            LastChecked = lastChecked;
        }

        internal void IncreaseTTL(TimeSpan increase) => LastChecked += increase;
        /// <summary>
        /// Expired once more than one day has passed since LastChecked, measured against local
        /// DateTime.Now. IncreaseTTL pushes that moment later by the given span.
        /// </summary>
        internal bool IsExpired() => LastChecked.AddDays(1) < DateTime.Now;
    }
}
