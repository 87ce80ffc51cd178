/*
 * Checks how the repos' HTTP calls keep the access token fresh against the stub sign-in server.
 * Each test gets a session with a lifetime-shortened, expired or altered access token, makes
 * account calls through the repo, then reads the session's refresh count and current tokens. A
 * refresh shows up as a new refresh token, so a spent one can be replayed to test refusal.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DravaRel.Models.Repos;
using DravaRel.Utils.Http.ServiceExceptions;
using Magister.StubServer;
using Xunit;

namespace Magister.Tests
{
    // AuthHttpClient (009) as 006 registers it, driven by the repos (006) against the sign-in server's token endpoint.
    [Collection("phone")]
    public class TokenRefreshTests
    {
        /// <summary>
        /// Program.AccessTokenSeconds is static and shared by the "phone" collection, so the
        /// finally block restores 3600 even when sign-in throws.
        /// </summary>
        private static async Task<(PhoneApp App, DravaRel.Utils.Auth.AuthResult Auth)> SignInShortLived()
        {
            var app = new PhoneApp();
            Program.AccessTokenSeconds = 20; // within AuthHttpClient's 30 s margin: counts as expired at once
            try { return (app, await app.SignIn(Browser.SignsIn("leerling", "leerling"))); }
            finally { Program.AccessTokenSeconds = 3600; }
        }

        [Fact]
        public async Task An_expired_access_token_is_refreshed_before_the_call()
        {
            var (app, auth) = await SignInShortLived();
            var session = await app.Connect(auth.IAMTokens); // host-meta, with a bearer token

            // The refresh already happened inside Connect, before any repo call.
            Assert.Equal(1, session.Refreshes);
            Assert.NotEqual(auth.IAMTokens.RefreshToken, session.Tokens.RefreshToken);
            Assert.NotNull(await app.Get<IAccountsRepo>().GetUserAccount());
            Assert.Equal(1, session.Refreshes); // the new token lasts: no second refresh
        }

        [Fact]
        public async Task A_refused_access_token_gets_one_refresh_and_the_call_is_retried()
        {
            var app = new PhoneApp();
            var session = await app.Session();
            var before = session.Tokens;
            // A valid expiry with a broken access token means only the server's 401 can trigger
            // the refresh.
            session.Resume(before.AccessToken + "x", before.RefreshToken, DateTime.Now.AddHours(1)); // server answers 401

            Assert.NotNull(await app.Get<IAccountsRepo>().GetUserAccount());
            Assert.Equal(1, session.Refreshes);
            Assert.NotEqual(before.RefreshToken, session.Tokens.RefreshToken);
        }

        [Fact]
        public async Task Concurrent_calls_with_an_expired_token_share_one_refresh()
        {
            var app = new PhoneApp();
            var session = await app.Session();
            // An expiry of now falls inside the margin, so each of the four parallel calls finds
            // the token expired.
            session.Resume(session.Tokens.AccessToken, session.Tokens.RefreshToken, DateTime.Now);

            var repo = app.Get<IAccountsRepo>();
            await Task.WhenAll(Enumerable.Range(0, 4).Select(_ => Task.Run(() => repo.GetUserAccount())));
            Assert.Equal(1, session.Refreshes); // a second refresh would reuse a spent refresh token
        }

        [Fact]
        public async Task A_used_refresh_token_is_refused()
        {
            var app = new PhoneApp();
            var session = await app.Session();
            var used = session.Tokens;
            session.Resume(used.AccessToken + "x", used.RefreshToken, DateTime.Now.AddHours(1));
            await app.Get<IAccountsRepo>().GetUserAccount(); // refresh: `used` is spent

            // Restoring the spent pair forces a second refresh with the old refresh token, which
            // the server refuses, so the call throws instead of retrying.
            session.Resume(used.AccessToken + "x", used.RefreshToken, DateTime.Now.AddHours(1));
            await Assert.ThrowsAsync<UnauthorizedException>(() => app.Get<IAccountsRepo>().GetUserAccount());
        }
    }
}
