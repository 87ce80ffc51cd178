/*
 * Settings for the analytics tracker: an interface and an implementation that stores the
 * constructor values unchanged.
 */
namespace DravaRel.Utils.Piwik
{
    public interface IPiwikOptions
    {
        string Url { get; }
        string SiteId { get; }
        int CampaignCookieDays { get; }
        int ReferralCookieDays { get; }
        /// <summary>
        /// When false, hits are still queued but DispatchAsync sends nothing.
        /// </summary>
        bool CallExternalUrl { get; }
    }

    public class PiwikOptions : IPiwikOptions
    {
        public PiwikOptions(string url, string siteId, int campaignCookieDays, int referralCookieDays, bool callExternalUrl)
        {
            Url = url;
            SiteId = siteId;
            CampaignCookieDays = campaignCookieDays;
            ReferralCookieDays = referralCookieDays;
            CallExternalUrl = callExternalUrl;
        }

        public string Url { get; }
        public string SiteId { get; }
        public int CampaignCookieDays { get; }
        public int ReferralCookieDays { get; }
        public bool CallExternalUrl { get; }
    }
}
