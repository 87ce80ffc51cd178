using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using DravaRel.ViewModels;
using Xamarin.Forms;
using Xunit;
using static Magister.StubServer.Db;

namespace Magister.Tests
{
    // The teacher app (--app docent): his messages, his profile, the settings (pincode, fingerprint), feedback and about.
    [Collection("phone")]
    public class TeacherProfielTests
    {
        // Job "berichten": the Berichten tab opens his Postvak IN; he reads Sanne's question (read at the server), replies,
        // and writes Sanne a new message (found by name); both reach her inbox and stand in his Verzonden items.
        [Fact]
        public void Teacher_reads_a_message_replies_and_writes_a_pupil_a_new_one()
        {
            using var app = new TeacherOnPhone().SignedIn();
            app.Tap("Berichten").WaitFor("Vraag over de leeslijst").Settle().Tap("Vraag over de leeslijst").WaitFor("Het Bittere Kruid");
            app.Settle().Tap("Beantwoorden").WaitFor("RE: Vraag over de leeslijst").Type("NieuwBerichtEditor", "Ja, dat mag.").Tap("Verzend").WaitFor("Bericht verzonden");

            app.Tap("<").WaitFor("Postvak IN").Tap("ActionButton").WaitFor("Nieuw bericht").Type("Aan", "Sanne").WaitFor("4V2").Tap("Sanne de Vries");
            app.Type("Onderwerp", "Boekverslag").Type("NieuwBerichtEditor", "Je boekverslag is binnen.").Tap("Verzend").WaitFor("Bericht verzonden");
            app.Tap("<").WaitFor("Verzonden items").Tap("Verzonden items").WaitFor("Boekverslag").WaitFor("RE: Vraag over de leeslijst");

            var berichten = Phone.All("berichten");
            // Opening Sanne's question marked message 4201 read at the server.
            Assert.True(B(berichten.Single(b => I(b["Id"]) == 4201)["IsGelezen"]));
            // The messages in Sanne's (1001) inbox, folder 1, sent by the teacher (3001).
            var bijSanne = berichten.Where(b => I(b["_pid"]) == 1001 && I(b["MapId"]) == 1 && I(b["_afzender"]) == 3001).Select(b => S(b["Onderwerp"])).ToList();
            Assert.Contains("RE: Vraag over de leeslijst", bijSanne);
            Assert.Contains("Boekverslag", bijSanne);
        }

        // Job "profiel": his name and photo; "Account beheren" opens the sign-in server's profile page in the browser;
        // "Ander account" (confirmed) revokes his sign-in at the server and brings the sign-in page back, and signing in
        // again keeps his pincode: straight to the Start tab.
        [Fact]
        public void Teacher_sees_his_profile_manages_his_account_and_changes_account()
        {
            using var app = new TeacherOnPhone().SignedIn();
            app.Tap("ProfielButton").WaitFor("Johan Bakker").Settle();
            // The view model is read directly for the signed-in user and his token.
            var user = ((ProfielViewModel)CurrentPage().BindingContext).User;
            Assert.True(user.Medewerker.HasFoto);

            app.Tap("Account beheren").WaitFor("[browser] https://accounts.school-portal.example/profile/");
            app.Browser.Close();

            // Taken before signing out, so it can be checked after the server has revoked it.
            var refreshToken = user.RefreshToken;
            app.Tap("Ander account").WaitFor("Je wordt uitgelogd");
            Assert.True(Acr.UserDialogs.UserDialogs.Answer("Uitloggen"));
            app.WaitFor("Inloggen bij Het Voorbeeld College");
            Assert.Contains("\"active\":false", Introspect(refreshToken));

            // The pincode survives the change of account: no new pincode is asked.
            app.SignInInBrowser("docent").WaitFor("Tabs: [*Start*]");
        }

        // Job "instellingen": changing the pincode asks the old one (a wrong one is refused), then the new one twice;
        // the fingerprint switched on, the next start asks for the finger and the finger on the sensor opens the app.
        [Fact]
        public void Teacher_changes_his_pincode_and_signs_in_with_his_fingerprint_after_a_restart()
        {
            string data;
            using (var app = new TeacherOnPhone().SignedIn())
            {
                // Taken now; the caches are in the same folder when the phone ends.
                data = app.Data;
                app.Tap("ProfielButton").WaitFor("Instellingen").Tap("Instellingen").WaitFor("Pincode wijzigen").Tap("Pincode wijzigen");
                app.WaitFor("Vul je huidige pincode in");
                // 13579 isn't the current pincode (24680), so it is refused.
                app.TypePincode("13579").WaitFor("Pincode is onjuist");
                // Settles up to 50 times until the pad is enabled again; digits tapped while it is
                // disabled are lost.
                for (var i = 0; i < 50 && app.Screen.Contains("[0] (disabled)"); i++) app.Settle(); // the pad is off a moment after a pincode
                app.TypePincode().WaitFor("Kies een nieuwe pincode");
                app.TypePincode("13579").WaitFor("opnieuw in om te bevestigen");
                app.TypePincode("13579").WaitFor("Switch: off").Tap("Switch: off").WaitFor("Switch: on").Settle();
                // The new pincode is saved on his account.
                Assert.Equal("13579", ((InstellingenViewModel)CurrentPage().BindingContext).UserAccount.Pincode);
            }

            using var restarted = new TeacherOnPhone(data);
            restarted.WaitFor("[Vinger op de sensor]");
            Assert.True(Acr.UserDialogs.UserDialogs.Answer("Vinger op de sensor"));
            restarted.WaitFor("Tabs: [*Start*]");
        }

        // Job "feedback": the survey opens in the page's web view; when the survey ends on its close address the page
        // closes and thanks him.
        [Fact]
        public void Teacher_gives_feedback_in_the_survey_and_is_thanked()
        {
            using var app = new TeacherOnPhone().SignedIn();
            app.Tap("ProfielButton").WaitFor("Over deze app").Tap("Heb je een suggestie")
                .WaitFor("Web: https://nl.surveymonkey.com/r/YOUR_SURVEY_ID?appversie=1.0.0&platformnaam=Android");

            // The survey is the topmost modal page.
            var survey = (ContentPage)Application.Current.MainPage.Navigation.ModalStack.Last();
            ((StackLayout)survey.Content).Children.OfType<WebView>().Single().SendNavigating("https://nl.surveymonkey.com/r/close-window/");
            app.WaitFor("Bedankt voor je feedback");
            Assert.True(Acr.UserDialogs.UserDialogs.Answer("Ok"));
            app.WaitFor("Account beheren");
        }

        // Job "over deze app": the app's name, publisher and version; a link opens in the browser.
        [Fact]
        public void Teacher_reads_about_the_app_and_opens_its_privacy_statement()
        {
            using var app = new TeacherOnPhone().SignedIn();
            app.Tap("ProfielButton").WaitFor("Over deze app").Tap("Over deze app").WaitFor("Versie").WaitFor("1.0.0");
            app.Tap("Privacy").WaitFor("[browser] https://www.schoolapp.example/privacy/");
        }

        /// <summary>
        /// The top page of the selected tab. It assumes MainPage is a TabbedPage; otherwise the
        /// cast throws.
        /// </summary>
        private static Page CurrentPage() => ((TabbedPage)Application.Current.MainPage).CurrentPage.Navigation.NavigationStack.Last();

        // What the sign-in server says of a token (its introspection endpoint), asked through the phone's network.
        private static string Introspect(string token)
        {
            // Runs on the thread pool, so its awaits don't need the thread that .Result blocks.
            return Task.Run(async () =>
            {
                using var http = new HttpClient(new DravaRel.Android.Shared.Helpers.NativeHttpMessageHandler());
                var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["token"] = token });
                return await (await http.PostAsync("https://accounts.school-portal.example/connect/introspect", form)).Content.ReadAsStringAsync();
            }).Result;
        }
    }
}
