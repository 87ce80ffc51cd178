/*
 * Read-only bundle of settings objects: identity access management, pincode, Piwik options, user
 * agent and default request headers.
 */
using DravaRel.Models.Config;
using DravaRel.Utils.Piwik;

namespace DravaRel.ViewModels
{
    public interface IApplicationConfig
    {
        IIdentityAccessManagementConfig IdentityAccessManagement { get; }
        IPincodeConfig Pincode { get; }
        IPiwikOptions PiwikOptions { get; }
        UserAgent UserAgent { get; }
        DefaultRequestHeaders DefaultRequestHeaders { get; }
    }
}
