/*
 * Checks how the well-known and person repos mix cached and fetched data. Each test starts a fresh
 * PhoneApp and fills its cache with one online fetch before the network is taken away. The first
 * three tests read the sign-in server's discovery document, and the last reads a pupil photo as an
 * observable stream.
 */
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DravaRel.Models.Repos;
using Xunit;

namespace Magister.Tests
{
    // RepoGetType in 006's repos (BaseRepo.Get / IBlobCacheExtensions.Get): what comes from the object cache and
    // what from the server. "No network" takes the device's proxy away, so any fetch fails.
    [Collection("phone")]
    public class RepoCacheTests
    {
        /// <summary>
        /// Every discovery-document call in these tests passes this same client id, taken from the
        /// phone app's configuration.
        /// </summary>
        private static readonly string ClientId = PhoneApp.Config.ClientId;

        [Fact]
        public async Task GetOrFetch_fetches_once_then_serves_the_cached_copy()
        {
            var repo = new PhoneApp().Get<IWellKnownRepo>();
            var fetched = await repo.GetDiscoveryDocument(ClientId);
            Assert.Equal("https://accounts.school-portal.example/connect/revocation", fetched.RevocationEndpoint);

            // Offline, the second plain call still returns a document with the same token
            // endpoint, so it was served from the cache.
            using (Browser.NoNetwork(switchOff: false))
                Assert.Equal(fetched.TokenEndpoint, (await repo.GetDiscoveryDocument(ClientId)).TokenEndpoint);
        }

        [Fact]
        public async Task ForceFetch_goes_to_the_server_even_when_cached()
        {
            var repo = new PhoneApp().Get<IWellKnownRepo>();
            await repo.GetDiscoveryDocument(ClientId);

            // With switchOff false, the forced fetch surfaces the failed request as
            // HttpRequestException instead of falling back to the cache.
            using (Browser.NoNetwork(switchOff: false))
                await Assert.ThrowsAsync<HttpRequestException>(async () => await repo.GetDiscoveryDocument(ClientId, forceFetch: true));
        }

        [Fact]
        public async Task Offline_a_forced_fetch_falls_back_to_the_cache()
        {
            var repo = new PhoneApp().Get<IWellKnownRepo>();
            var fetched = await repo.GetDiscoveryDocument(ClientId);

            // With switchOff true, the same forced fetch returns the cached copy, whose issuer
            // matches the one fetched online.
            using (Browser.NoNetwork(switchOff: true))
                Assert.Equal(fetched.Issuer, (await repo.GetDiscoveryDocument(ClientId, forceFetch: true)).Issuer);
        }

        [Fact]
        public async Task GetAndForceFetch_gives_the_cached_copy_then_the_fresh_one()
        {
            var app = new PhoneApp();
            await app.Session("leerling");
            var repo = app.Get<IPersonenRepo>();
            // ToList gathers every value the observable emits until it completes, so the count
            // shows how many copies came out.
            var first = await repo.GetFotoAsync(StatusCodeTests.Pupil(1001)).ToList();
            Assert.Single(first); // nothing cached yet: only the fetched photo
            Assert.NotEmpty(first[0]);

            // forceRefresh emits the cached photo first and then the fetched one; both equal the
            // first photo because the server's photo has not changed.
            var again = await repo.GetFotoAsync(StatusCodeTests.Pupil(1001), forceRefresh: true).ToList();
            Assert.Equal(2, again.Count);
            Assert.Equal(first[0], again[0]);
            Assert.Equal(first[0], again[1]);
        }
    }
}
