/*
 * Carries tenant id, tenant name and user name under the JSON names "tid", "tenant_name" and
 * "preferred_username". JsonProperty also lets Json.NET fill the internal setters.
 */
using Newtonsoft.Json;

namespace Magister.Api.Model
{
    public class LOUserInfo
    {
        /// <summary>
        /// Turns a null account, or any null field, into an empty string. The parameterless
        /// constructor leaves all three values null.
        /// </summary>
        public LOUserInfo(UserAccount userAccount)
        {
            TenantId = userAccount?.TenantId ?? string.Empty;
            TenantName = userAccount?.TenantName ?? string.Empty;
            UserName = userAccount?.Gebruikersnaam ?? string.Empty;
        }

        public LOUserInfo()
        {
        }

        [JsonProperty("tid")]
        public string TenantId { get; internal set; }

        [JsonProperty("tenant_name")]
        public string TenantName { get; internal set; }

        [JsonProperty("preferred_username")]
        public string UserName { get; internal set; }
    }
}
