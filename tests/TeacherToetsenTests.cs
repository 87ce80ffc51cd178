using System;
using System.Linq;
using System.Text.Json.Nodes;
using Magister.StubServer;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace Magister.Tests
{
    // The teacher's tests as J. Bakker in the teacher app: the Toetsen tab, a test's
    // detail and retake, a new test, linking a test to grade columns per study, entering and publishing its results.
    [Collection("phone")]
    public class TeacherToetsenTests
    {
        /// <summary>
        /// Null once the test is gone, which the delete test waits for.
        /// </summary>
        static JsonObject Toets(int id) => Phone.All("toetsen").FirstOrDefault(t => Db.I(t["Id"]) == id);

        /// <summary>
        /// Null while the pupil has no grade, as after the refused 12.
        /// </summary>
        static JsonObject Beoordeling(int toets, int pid) =>
            Phone.All("toetsBeoordelingen").FirstOrDefault(b => Db.I(b["_toets"]) == toets && Db.I(b["_pid"]) == pid);

        /// <summary>
        /// A new test has one link whose column reads 0.
        /// </summary>
        static int[] Kolommen(JsonObject toets) => ((JsonArray)toets["_koppelingen"]).Select(k => Db.I(k["kolom"])).ToArray();

        /// <summary>
        /// Unlike the other helpers, this one fails the test on timeout.
        /// </summary>
        static void Until(Func<bool> done)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done() && clock.Elapsed.TotalSeconds < 10)
            {
                Device.PumpMainThread();
                Device.WaitForMainThreadWork(TimeSpan.FromMilliseconds(50));
            }
            Assert.True(done());
        }

        // Waits until the page has its data (its commands refuse while it is busy).
        static AppOnPhone Idle(AppOnPhone app)
        {
            // The page's commands refuse while it shows either mark.
            Until(() => !app.Screen.Contains("(busy)") && !app.Screen.Contains("(loading...)"));
            return app;
        }

        // A test of class 2H1 `dagen` days from today.
        static JsonObject NieuweToets(int id, string titel, int dagen, bool gepubliceerd) => new JsonObject
        {
            ["Id"] = id, ["_docent"] = 3001, ["type"] = "schriftelijkeOverhoring", ["titel"] = titel, ["afnameOp"] = Db.Iso(DateTime.Today.AddDays(dagen).ToUniversalTime()),
            ["_klas"] = "2H1", ["_vak"] = 1, ["isGepubliceerd"] = gepubliceerd, ["isAfgerond"] = false, ["_koppelingen"] = new JsonArray()
        };

        // The open tests and, behind the switch, the finished ones; a published test is finished and an unpublished
        // one deleted from the list (swipe), on the server too.
        [Fact]
        public void Teacher_finishes_one_test_and_deletes_another_on_the_tests_tab()
        {
            // Five days ago and published, so it can be finished. The unpublished one, five days
            // ahead, can be deleted.
            Db.A("toetsen").Add(NieuweToets(9601, "Dictee", -5, gepubliceerd: true));
            Db.A("toetsen").Add(NieuweToets(9602, "SO grammatica", 5, gepubliceerd: false));
            using var app = new TeacherOnPhone();
            app.SignedIn().Tap("Toetsen").WaitFor("Dictee").WaitFor("SO grammatica").WaitFor("PW hoofdstuk 3");
            // A finished test shows only under the Afgerond switch.
            Assert.DoesNotContain("SO werkwoorden", app.Screen);

            app.Swipe("Dictee").Tap("Afronden");
            Until(() => Db.B(Toets(9601)["isAfgerond"]));
            // Waits until the finish has been processed, since a busy page refuses the next
            // command.
            Idle(app).Swipe("SO grammatica").Tap("Verwijderen").WaitFor("Wil je deze toets voorgoed verwijderen?");
            Assert.True(Acr.UserDialogs.UserDialogs.Answer("Verwijderen"));
            Until(() => Toets(9602) == null);

            app.Tap("Afgerond").WaitFor("SO werkwoorden").WaitFor("Dictee").Settle();
        }

        // A test's detail (its participant's fail, its description in the reader); a retake added to the published
        // test, which becomes the first chance, the retake the second, under a result test on the server.
        [Fact]
        public void Teacher_reads_a_tests_description_and_adds_a_retake()
        {
            using var app = new TeacherOnPhone();
            app.SignedIn().Tap("Toetsen").WaitFor("Leesdossier").Tap("Leesdossier").WaitFor("1 onvoldoendes");
            app.Tap("Mondeling over drie gelezen boeken.").WaitFor("Editor: <p>Mondeling over drie gelezen boeken.</p>").Tap("Annuleren");
            app.WaitFor("Herkansing aanmaken").Tap("Herkansing aanmaken").WaitFor("Afnamedatum").Tap("Opslaan").WaitFor("Begrepen").Settle();

            // The published test now hangs under a result test, as chance 1; the retake is chance
            // 2 there, unpublished.
            var resultaat = Db.I(Toets(9503)["bovenliggendeId"]);
            Assert.Equal(1, Db.I(Toets(9503)["volgnummer"]));
            var herkansing = Phone.All("toetsen").Single(t => Db.I(t["bovenliggendeId"]) == resultaat && Db.I(t["volgnummer"]) == 2);
            Assert.False(Db.B(herkansing["isGepubliceerd"]));
        }

        // A new test; the form refuses to save it without its class and subject, then saves type, date, class and
        // title: the teacher's test for the pupils of 2H1, linked to no column of their study yet.
        [Fact]
        public void Teacher_makes_a_new_test_the_form_refusing_it_without_its_class()
        {
            using var app = new TeacherOnPhone();
            app.SignedIn().Tap("Toetsen").WaitFor("PW hoofdstuk 3").Tap("ActionButton").WaitFor("Groep | vak");
            app.Type("TitleEntry", "SO spreekwoorden").Type("EditToetsType", "Schriftelijke overhoring").Type("EditDatum", DateTime.Today.AddDays(7).ToString("yyyy-MM-dd"));
            // Without a class and subject, Opslaan stays disabled.
            Assert.Contains("cannot be tapped", ScreenText.Tap(Application.Current, "Opslaan"));

            // The class choices load asynchronously; 2H1 is typed only once they are listed.
            app.WaitFor("2H1 - Nederlands").Type("EditGroepVak", "2H1").Tap("Opslaan").WaitFor("Toetsresultaten").Settle();
            var toets = Phone.All("toetsen").Single(t => Db.S(t["titel"]) == "SO spreekwoorden");
            Assert.Equal(("schriftelijkeOverhoring", "2H1", 3001), (Db.S(toets["type"]), Db.S(toets["_klas"]), Db.I(toets["_docent"])));
            // Stored as UTC; compared in local time.
            Assert.Equal(DateTime.Today.AddDays(7), Db.D(toets["afnameOp"]).ToLocalTime());
            Assert.Equal(new[] { 0 }, Kolommen(toets));
        }

        // The test of two studies (4vwo, 4gym) is linked per study to a column of the period it falls in; then its
        // results open with both pupils.
        [Fact]
        public void Teacher_links_a_test_to_a_grade_column_per_study()
        {
            using var app = new TeacherOnPhone();
            Idle(app.SignedIn().Tap("Toetsen").WaitFor("SO betoog").Tap("SO betoog").WaitFor("Verwijderen")).Tap("Toetsresultaten").WaitFor("4gym");
            app.Tap("4vwo").WaitFor("Periode 2").WaitFor("SV1 - Schrijfvaardigheid betoog").Tap("SV1 - Schrijfvaardigheid betoog").WaitFor("Gereed");
            app.Tap("4gym").WaitFor("SV1 - Schrijfvaardigheid betoog").Tap("SV1 - Schrijfvaardigheid betoog").WaitFor("Gereed");
            // Order follows the taps: 4vwo's column, then 4gym's.
            Until(() => Kolommen(Toets(9504)).SequenceEqual(new[] { 8103, 8203 }));

            app.Tap("Gereed").WaitFor("Begrepen").Tap("Begrepen").WaitFor("Sanne de Vries").WaitFor("Eva de Boer").Settle();
        }

        // The results of the test Sanne (4vwo) and Eva (4gym) took: the first-time hint, a grade for each (12 is outside
        // the column's 1-10 and refused), provisional on the server until published with the pincode; the detail then
        // counts the fail computed from the grades.
        [Fact]
        public void Teacher_enters_two_grades_one_refused_out_of_range_and_publishes_them()
        {
            using var app = new TeacherOnPhone();
            app.SignedIn().Tap("Toetsen").WaitFor("PW hoofdstuk 3").Tap("PW hoofdstuk 3").WaitFor("Begrepen").Tap("Begrepen").WaitFor("Sanne de Vries");
            // Comma decimal; the server keeps the grade as the text typed, as provisional.
            app.Tap("Sanne de Vries").WaitFor("Entry: [Beoordeling]").Type("Beoordeling", "7,5").Tap("Opslaan").WaitFor("Toetsresultaten ==");
            Until(() => Db.S(Beoordeling(9501, 1001)?["voorlopig"]?["waarde"]) == "7,5");

            // 12 lies outside the column's 1 to 10. The dialog comes and nothing is stored.
            app.Tap("Eva de Boer").WaitFor("Entry: [Beoordeling]").Type("Beoordeling", "12").Tap("Opslaan").WaitFor("[dialog]");
            Assert.Null(Beoordeling(9501, 1004));
            Assert.True(Acr.UserDialogs.UserDialogs.Answer("Ok"));
            app.Tap("Eva de Boer").WaitFor("Entry: [Beoordeling]").Type("Beoordeling", "4,8").Tap("Opslaan").WaitFor("Toetsresultaten ==");
            Until(() => Beoordeling(9501, 1004) != null);

            app.WaitFor("4,8").Tap("Publiceren").WaitFor("Toets publiceren");
            Assert.True(Acr.UserDialogs.UserDialogs.Answer("Ja"));
            // Publishing asks the pincode.
            app.TypePincode().WaitFor("Gepubliceerd");
            Until(() => Db.B(Toets(9501)["isGepubliceerd"]));
            // Published grades move to definitief, and the provisional one is cleared.
            Assert.Equal(new[] { "7,5", "4,8" }, new[] { 1001, 1004 }.Select(pid => Db.S(Beoordeling(9501, pid)["definitief"]["waarde"])));
            Assert.Null(Beoordeling(9501, 1001)["voorlopig"]);

            // Eva's 4,8 is the one fail the detail counts.
            app.Tap("<").WaitFor("1 onvoldoendes").Settle();
        }
    }
}
