/*
 * Turns the stub school's refusals into the app's exception types by calling the repos of a
 * signed-in PhoneApp. The calls cover another pupil's photo, an unknown pupil's photo and a call
 * after the session is revoked.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DravaRel.Models.Entities.Personen;
using DravaRel.Models.Providers;
using DravaRel.Models.Repos;
using DravaRel.Utils.Http.ServiceExceptions;
using Newtonsoft.Json;
using Xunit;

namespace Magister.Tests
{
    // The school's status codes as the app's exceptions, through real calls of the repos (006).
    [Collection("phone")]
    public class StatusCodeTests
    {
        /// <summary>
        /// Builds a Leerling that has only its photo link, using the app's own serializer settings;
        /// Pupil(1001) links to /api/leerlingen/1001/foto. The doubled braces are literal braces in
        /// the interpolated string.
        /// </summary>
        internal static Leerling Pupil(int id) => JsonConvert.DeserializeObject<Leerling>(
            $"{{\"links\":{{\"foto\":{{\"href\":\"/api/leerlingen/{id}/foto\"}}}}}}",
            DravaRel.Models.Entities.Serialization.JsonSerializerSettings);

        [Fact]
        public async Task Another_persons_data_is_forbidden()
        {
            var app = new PhoneApp();
            await app.Session("leerling");
            var error = await Assert.ThrowsAsync<ForbiddenException>(async () => await app.Get<IPersonenRepo>().GetFotoAsync(Pupil(1002)));
            // The refusal must surface as ForbiddenException itself, not as
            // NoAccessToMagisterException.
            Assert.IsNotType<NoAccessToMagisterException>(error);
        }

        [Fact]
        public async Task An_unknown_person_is_not_found_and_the_repo_keeps_no_photo()
        {
            var app = new PhoneApp();
            await app.Session("leerling");
            // An unknown id yields null rather than an exception.
            Assert.Null(await app.Get<IPersonenRepo>().GetFotoAsync(Pupil(9999)));
        }

        [Fact]
        public async Task After_logout_revokes_the_session_a_refused_call_is_unauthorized()
        {
            var app = new PhoneApp();
            var session = await app.Session("ouder");
            await app.Get<IIdentityAccessManagement>().RevokeIamConnection(session.Tokens.RefreshToken);

            // The appended x spoils the access token, and the expiry is set an hour ahead.
            session.Resume(session.Tokens.AccessToken + "x", session.Tokens.RefreshToken, DateTime.Now.AddHours(1));
            // The server refuses the call, and the repo raises UnauthorizedException.
            await Assert.ThrowsAsync<UnauthorizedException>(() => app.Get<IAccountsRepo>().GetUserAccount());
        }
    }
}
