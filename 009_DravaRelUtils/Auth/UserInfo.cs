/*
 * Profile of the signed-in user. It is filled either by Newtonsoft.Json from a JSON object that
 * uses standard OpenID claim names, or from a ClaimsPrincipal's claims under the same names. Every
 * property is a string, and anything absent stays null.
 */
using System;
using System.Linq;
using System.Security.Claims;
using Newtonsoft.Json;

namespace DravaRel.Utils.Auth
{
    public class UserInfo
    {
        [JsonProperty("sub")]
        public string Subject { get; set; }

        [JsonProperty("preferred_username")]
        public string UserName { get; set; }

        [JsonProperty("given_name")]
        public string GivenName { get; set; }

        [JsonProperty("middle_name")]
        public string MiddleName { get; set; }

        [JsonProperty("family_name")]
        public string FamilyName { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// Kept as text, so callers must interpret the value themselves.
        /// </summary>
        [JsonProperty("email_verified")]
        public string EmailVerified { get; set; }

        [JsonProperty("tid")]
        public string TenantId { get; set; }

        [JsonProperty("tenant_name")]
        public string TenantName { get; set; }

        public static UserInfo FromClaimsPrincipal(ClaimsPrincipal principal)
        {
            if (principal == null)
            {
                throw new ArgumentNullException(nameof(principal));
            }

            // Takes the first claim of each type and returns null when there is none. Types are
            // compared by exact string equality, so a claim stored under a different type name is
            // not found.
            string Claim(string type) => principal.Claims.FirstOrDefault(c => c.Type == type)?.Value;

            return new UserInfo
            {
                Subject = Claim("sub"),
                UserName = Claim("preferred_username"),
                GivenName = Claim("given_name"),
                MiddleName = Claim("middle_name"),
                FamilyName = Claim("family_name"),
                Email = Claim("email"),
                EmailVerified = Claim("email_verified"),
                TenantId = Claim("tid"),
                TenantName = Claim("tenant_name")
            };
        }
    }
}
