using System;
using System.Linq;
using Magister.StubServer;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace Magister.Tests
{
    // The teacher app (host option --app docent): searching pupils and staff, a person's dashboard, the birthdays and the
    // announcements.
    [Collection("phone")]
    public class TeacherPersonenTests
    {
        static void Back(AppOnPhone app)
        {
            Assert.True(ScreenText.Back(Application.Current));
            // One pump, so the page is popped before the next step reads the screen.
            Device.PumpMainThread();
        }

        /// <summary>
        /// Doesn't fail on timeout; callers assert afterwards.
        /// </summary>
        static void Until(Func<bool> done, int seconds = 10)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done() && clock.Elapsed.TotalSeconds < seconds)
            {
                Device.PumpMainThread();
                Device.WaitForMainThreadWork(TimeSpan.FromMilliseconds(50));
            }
        }

        // On the tab Zoeken a name finds his pupils (with their class) and the staff; a name nobody has leaves the
        // list empty.
        [Fact]
        public void Teacher_searches_pupils_and_staff_by_name()
        {
            using var app = new TeacherOnPhone().SignedIn();
            app.Tap("Zoeken").WaitFor("Minimaal twee karakters");
            // The class shows in capitals on a result.
            app.Type("Zoek leerling", "Vries").WaitFor("Daan de Vries").WaitFor("Sanne de Vries").WaitFor("4V2");
            app.Type("Zoek leerling", "Jansen").WaitFor("Mirjam Jansen");
            app.Type("Zoek leerling", "Xyz");
            // First waits for the previous search's results to go, then for the search to finish.
            Until(() => !app.Screen.Contains("Jansen"));
            app.Settle();
            Until(() => !app.Screen.Contains("(busy)"));
            // Nothing follows the search box: "Xyz" finds nobody. The two-character hint is gone,
            // since three characters were typed.
            Assert.EndsWith("Search: Xyz", app.Screen.TrimEnd());
            Assert.DoesNotContain("Minimaal twee karakters", app.Screen);
        }

        // A pupil found by name opens on her dashboard; "Vandaag" lists her classes' lessons of today, the contact
        // data show her phone, e-mail and address and those of her mother.
        [Fact]
        public void Teacher_opens_a_pupils_dashboard_with_her_lessons_of_today_and_her_and_her_parents_contact_data()
        {
            // Today's first 4v2 lesson, read from the server and skipping Status 5. It is null
            // when there is none, and then the screen says "Geen afspraken".
            var vandaag = Phone.All("afspraken").Where(a => Db.S(a["_klas"]) == "4v2" && Db.I(a["Status"]) != 5 && Db.D(a["Start"]).ToLocalTime().Date == DateTime.Today)
                .OrderBy(a => Db.D(a["Start"])).Select(a => "4v2 - " + Db.S(Db.Find("vakken", Db.I(a["Vakken"][0]["Id"]))["Afkorting"])).FirstOrDefault();
            using var app = new TeacherOnPhone().SignedIn();
            app.Tap("Zoeken").Type("Zoek leerling", "Sanne").WaitFor("Sanne de Vries").Tap("Sanne de Vries");
            app.WaitFor("== < Leerling ==").WaitFor("4V2").Tap("Vandaag");
            app.WaitFor(vandaag ?? "Geen afspraken");
            Back(app);
            app.WaitFor("Contactgegevens").Tap("Contactgegevens");
            app.WaitFor("06-12345678").WaitFor("sanne.devries@leerling.voorbeeldcollege.example").WaitFor("Lindelaan 12 A 1234 AB Voorbeeldstad")
                .WaitFor("Ouders/ Verzorgers").WaitFor("Mevrouw P. Vries").WaitFor("Moeder").WaitFor("06-87654321");
            Assert.DoesNotContain("[dialog]", app.Settle().Screen);
        }

        // Job 12: "Deze week jarig" on the Start tab opens the birthdays of his pupils this week, with their class and new
        // age; a birthday opens that pupil's dashboard.
        [Fact]
        public void Teacher_sees_his_pupils_birthdays_and_opens_one()
        {
            using var app = new TeacherOnPhone().SignedIn();
            app.WaitFor("Lars").Settle().Tap("Deze week jarig");
            app.WaitFor("== < Verjaardagen ==").WaitFor("Lars Meijer").WaitFor("3V1").WaitFor("wordt").WaitFor("Eva de Boer");
            app.Tap("Lars Meijer").WaitFor("== < Leerling ==").WaitFor("Contactgegevens");
            Assert.DoesNotContain("[dialog]", app.Settle().Screen);
        }

        // Job 13: "Mededelingen" on the Start tab lists all announcements, read ones too; opening one marks it read on the
        // server, its row's menu marks it unread again.
        [Fact]
        public void Teacher_reads_the_announcements_and_marks_one_unread()
        {
            // Read when the teacher (3001) is among announcement 9101's readers.
            bool Gelezen() => Phone.All("mededelingen").Single(m => Db.I(m["Id"]) == 9101)["_gelezen"].AsArray().Any(x => Db.I(x) == 3001);
            // The announcement must start unread, or opening it would prove nothing.
            Assert.False(Gelezen());
            using var app = new TeacherOnPhone().SignedIn();
            app.WaitFor("Studiemiddag vrijdag").Settle().Tap("Mededelingen").WaitFor("Nieuwe kopieerpas");
            app.Tap("Studiemiddag vrijdag").WaitFor("Zichtbaar").WaitFor("Mirjam Jansen");
            Until(Gelezen);
            Assert.True(Gelezen());
            Back(app);
            // The row's menu follows its text, which ends in "aula.".
            app.WaitFor("aula.\n  [Markeer als ongelezen]").Tap("Markeer als ongelezen");
            Until(() => !Gelezen());
            Assert.False(Gelezen());
            app.WaitFor("aula.\n  [Markeer als gelezen]");
        }
    }
}
