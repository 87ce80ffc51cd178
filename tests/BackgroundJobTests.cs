/*
 * Two tests sign in once, dispose the app, keep its data folder and start a new app instance on
 * that folder to check how a stored account behaves on restart. The first moves the stored access
 * token's expiry into the past before restarting, then rereads the accounts file after the app has
 * loaded grades. The second restarts twice and checks that the recovery-code notice is shown on
 * the first restart only.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Magister.Tests
{
    // Background jobs: token refresh in the running app, start on the stored account.
    [Collection("phone")]
    public class BackgroundJobTests
    {
        // the accounts the phone stored in its data folder
        private static string AccountsFile(string data) => Directory.GetFiles(Path.Combine(data, "UserAccounts"), "*.json").Single();
        /// <summary>
        /// Both helpers use Single, so they throw unless the folder holds exactly one JSON file and
        /// that file lists exactly one account.
        /// </summary>
        private static JsonObject Account(JsonNode file) => file["UserAccounts"].AsArray().Single().AsObject();

        [Fact]
        public void Restart_with_an_expired_access_token_starts_on_the_menu_and_refreshes_the_tokens()
        {
            string data;
            // The first instance is disposed before the file is read, so only its data folder path
            // leaves the using block.
            using (var app = new AppOnPhone()) data = app.SignIn("leerling").Data;

            var file = JsonNode.Parse(File.ReadAllText(AccountsFile(data)));
            var before = Account(file);
            var (access, refresh) = ((string)before["IAMAccessToken"], (string)before["IAMRefreshToken"]);
            // Only the expiry changes; both stored tokens stay as they were, so the app has a
            // valid refresh token to use.
            before["IAMAccessTokenExpiryDate"] = DateTime.UtcNow.AddMinutes(-1).ToString("o"); // the access token has expired
            File.WriteAllText(AccountsFile(data), file.ToJsonString());

            using var restarted = new AppOnPhone(null, data);
            restarted.WaitFor("[menu]");
            Assert.DoesNotContain("Wachtwoord", restarted.Screen);
            // The grades page is loaded before the file is reread, so the stored tokens are
            // compared only after the app has made API calls.
            restarted.Open("Cijfers").WaitFor("Laatste cijfers").WaitFor("SO hoofdstuk 3");

            var after = Account(JsonNode.Parse(File.ReadAllText(AccountsFile(data))));
            Assert.NotEqual(refresh, (string)after["IAMRefreshToken"]);
            Assert.NotEqual(access, (string)after["IAMAccessToken"]);
            // The new expiry must lie more than 30 minutes ahead, while the edited one lay a
            // minute in the past.
            Assert.True(DateTime.Parse((string)after["IAMAccessTokenExpiryDate"]).ToUniversalTime() > DateTime.UtcNow.AddMinutes(30));
        }

        [Fact]
        public void Whats_new_shows_once_when_the_app_starts_on_an_account_after_its_version_changed()
        {
            string data;
            using (var app = new AppOnPhone()) data = app.SignIn("leerling").Data;
            using (var updated = new AppOnPhone(null, data))
                updated.WaitFor("Herstelcodes voor twee - factor authenticatie").Tap("Gelezen").WaitFor("[menu]").Settle();
            using var again = new AppOnPhone(null, data);
            again.WaitFor("[menu]").Settle();
            Assert.DoesNotContain("Herstelcodes", again.Screen);
        }
    }
}
