/*
 * Drives the app's sign-in through a scripted browser. PhoneApp.SignIn hands each test's delegate
 * the authorize URL it opens, and the delegate returns the address the browser ends on. The tests
 * check the URL's query, the resulting tokens and user info, and the failure path.
 */
using System;
using System.Threading.Tasks;
using DravaRel.Models.Exceptions;
using Xunit;

namespace Magister.Tests
{
    // Job "inloggen": IdentityAccessManagement (006) + ExternalAuthenticationBrowser (009) against the sign-in server.
    [Collection("phone")]
    public class SignInTests
    {
        [Fact]
        public async Task Pupil_signs_in_in_the_browser_and_the_app_gets_tokens_and_user_info()
        {
            string opened = null;
            // The assignment inside the call keeps the opened URL for the assertions below, and
            // Browser.SignsIn returns the function that fills in and submits the form.
            var result = await new PhoneApp().SignIn(async url => await Browser.SignsIn("leerling", "leerling")(opened = url));

            Assert.StartsWith("https://accounts.school-portal.example/connect/authorize?", opened);
            Assert.Contains("prompt=select_account", opened);
            Assert.True(result.IsAuthenticated);
            // A JWT has three dot-separated parts: header, payload and signature.
            Assert.Equal(3, result.IAMTokens.AccessToken.Split('.').Length);
            Assert.False(string.IsNullOrEmpty(result.IAMTokens.RefreshToken));
            // The window accepts an expiry about an hour after the tokens were issued, with slack
            // for the time the test takes.
            Assert.InRange(result.IAMTokens.ExpiryDate, DateTime.Now.AddMinutes(55), DateTime.Now.AddMinutes(61));
            Assert.Equal("leerling", result.UserInfo.UserName);
            Assert.Equal("Sanne", result.UserInfo.GivenName);
            Assert.Equal("3f2b7c1e-5a4d-4e8f-9b6a-1c2d3e4f5a6b", result.UserInfo.TenantId);
            Assert.Equal("Het Voorbeeld College", result.UserInfo.TenantName);
        }

        [Fact]
        public async Task Signing_in_again_for_a_known_account_asks_that_user_at_that_school()
        {
            string opened = null;
            // The extra arguments give a known account's tenant id and user name.
            var result = await new PhoneApp().SignIn(async url => await Browser.SignsIn("ouder", "ouder")(opened = url),
                "3f2b7c1e-5a4d-4e8f-9b6a-1c2d3e4f5a6b", "ouder");

            Assert.Contains("prompt=login", opened);
            Assert.Contains("login_hint=ouder", opened);
            // %3A is the URL-encoded colon, so the value is tenant: followed by the id.
            Assert.Contains("acr_values=tenant%3A3f2b7c1e-5a4d-4e8f-9b6a-1c2d3e4f5a6b", opened);
            Assert.Contains("value=\"ouder\"", await Browser.Open(opened)); // the form comes prefilled
            Assert.Equal("ouder", result.UserInfo.UserName);
        }

        [Fact]
        public async Task Wrong_password_then_cancel_in_the_browser_fails_the_sign_in()
        {
            var app = new PhoneApp();
            var error = await Assert.ThrowsAsync<LoginException>(() => app.SignIn(async url =>
            {
                // A wrong password re-renders the form with an error instead of redirecting, which
                // is why Location is null.
                var wrong = await Browser.Submit(url, await Browser.Open(url), "leerling", "fout", "inloggen");
                Assert.Null(wrong.Location);
                Assert.Contains("Onbekende gebruikersnaam of wachtwoord", wrong.Page);
                // Cancelling redirects to the app's scheme with error=access_denied, and returning
                // that address makes SignIn throw LoginException.
                var cancel = await Browser.Submit(url, wrong.Page, "", "", "annuleren");
                Assert.StartsWith("m6loapp://oauth2redirect/?error=access_denied", cancel.Location);
                return cancel.Location;
            }));
            Assert.Contains("access_denied", error.Message);
        }
    }
}
