/*
 * Request body that holds the current password and the new one twice, written under the exact keys
 * Password, NewPassword1 and NewPassword2.
 */
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    public class ChangePasswordDto
    {
        [JsonProperty("Password")]
        public string Password { get; set; }
        [JsonProperty("NewPassword1")]
        public string NewPassword1 { get; set; }
        [JsonProperty("NewPassword2")]
        public string NewPassword2 { get; set; }
    }
}
