using Xunit;

namespace Magister.Tests
{
    // The teacher app (DravaRel, host option --app docent): its start, sign-in and wrong role.
    [Collection("phone")]
    public class TeacherJobTests
    {
        // Job "docent logt in": the sign-in page in the browser, a new pincode chosen and confirmed, then the Start tab
        // with his lessons, the schedule changes, the announcements and his pupils' birthdays. After a restart the app
        // asks the pincode only (no second sign-in in the browser) and opens the Start tab again.
        [Fact]
        public void Teacher_signs_in_makes_a_pincode_and_sees_the_start_tab_then_after_a_restart_enters_the_pincode_only()
        {
            string data;
            using (var app = new TeacherOnPhone())
            {
                app.SignInInBrowser("docent").WaitFor("Nieuwe pincode");
                app.TypePincode().WaitFor("Pincode bevestigen");
                app.TypePincode();
                SeesStartTab(app);
                // Kept so the restarted app opens the same caches and knows the pincode.
                data = app.Data;
            }

            using var restarted = new TeacherOnPhone(data);
            restarted.WaitFor("Vul je 4- of 5-cijfers pincode in").Settle();
            // After a restart only the pin page may show; the browser must stay closed.
            Assert.False(restarted.Browser.IsOpen, "a second sign-in opened the browser beside the pin page");
            restarted.TypePincode();
            SeesStartTab(restarted);
        }

        // A pupil signing in to the teacher app gets the app's own message that the account is no teacher's, and then
        // the sign-in page again.
        [Fact]
        public void A_pupil_signing_in_gets_the_wrong_role_message_and_the_sign_in_page_again()
        {
            using var app = new TeacherOnPhone();
            app.SignInInBrowser("leerling").WaitFor("De gebruikersnaam is niet geregistreerd als docent");
            Assert.True(Acr.UserDialogs.UserDialogs.Answer("Ok"));
            app.WaitFor("Inloggen bij Het Voorbeeld College");
            // No tabs, so the pupil got no further than the sign-in page.
            Assert.DoesNotContain("Tabs:", app.Settle().Screen);
        }

        private static void SeesStartTab(AppOnPhone app)
        {
            app.WaitFor("Tabs: [*Start*]").WaitFor("Johan").WaitFor(" - ne") // his next (or current) lesson: Nederlands
                .WaitFor("roosterwijziging").WaitFor("Inleveren cijfers periode 2").WaitFor("Lars");
            Assert.DoesNotContain("[dialog]", app.Settle().Screen);
        }
    }
}
