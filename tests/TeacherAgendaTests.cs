using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Magister.StubServer;
using Xunit;

namespace Magister.Tests
{
    // The teacher's agenda in the teacher app as J. Bakker (docent/docent): the Rooster
    // tab, a lesson or appointment, registering a lesson's pupils, homework, a new appointment and the schedule changes.
    [Collection("phone")]
    public class TeacherAgendaTests
    {
        // His lesson of 4v2 on day `dag` (0 = monday) of week `week` (0 = this week) in hour `uur`, as the server has it.
        private static JsonObject Les(int week, int dag, int uur) => Phone.All("afspraken")
            .Single(a => Db.S(a["_klas"]) == "4v2" && Db.I(a["_week"]) == week && Db.I(a["_dag"]) == dag && Db.I((a["_oud"] ?? a)["LesuurVan"]) == uur);

        /// <summary>
        /// The day header as the agenda prints it, in Dutch so its day and month names match the
        /// screen. For example, week -1 and dag 4 is Db.Maandag minus 3 days: last week's friday.
        /// </summary>
        private static string Dag(int week, int dag) => Db.Maandag.AddDays(7 * week + dag).ToString("dddd d MMMM", new CultureInfo("nl-NL"));

        // Lets the app run until `done` holds (or the seconds have passed).
        private static void Until(AppOnPhone app, Func<bool> done, int seconds = 10)
        {
            // Returns quietly once the seconds have passed, so the caller asserts the outcome
            // itself.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done() && clock.Elapsed.TotalSeconds < seconds)
            {
                // The app's UI work only runs while the main thread is pumped. Each turn pumps it
                // and then waits up to 50 ms for more work.
                Xamarin.Forms.Device.PumpMainThread();
                Xamarin.Forms.Device.WaitForMainThreadWork(TimeSpan.FromMilliseconds(50));
            }
        }

        // The Rooster tab lists his lessons (rooms, homework) and own appointments from last week to next week.
        [Fact]
        public void Agenda_shows_last_this_and_next_weeks_lessons_with_homework_and_his_appointments()
        {
            using var app = new TeacherOnPhone();
            // Last week's monday and next week's friday are the two ends of the range shown.
            app.SignedIn().Tap("Rooster").WaitFor(Dag(-1, 0)).WaitFor(Dag(0, 0)).WaitFor(Dag(1, 4))
                .WaitFor("4v2 - ne").WaitFor("A12").WaitFor("Huiswerk").WaitFor("Sectievergadering Nederlands");
        }

        // His own appointment opens with its time, place and staff, and he deletes it: gone from the agenda and the server.
        [Fact]
        public void An_own_appointment_shows_its_details_and_is_deleted()
        {
            // The stub server's data is changed only while holding its gate. The finally releases
            // the gate even if the add throws, so a later Wait isn't left blocked.
            Program.Gate.Wait();
            try
            {
                // Db.Maandag plus 8 days is next week's tuesday, 16:00 to 17:00 local time, stored
                // as UTC. Participants 3001 and 3002 show as "J. Bakker, M. Jansen".
                Db.A("docentAfspraken").Add(new JsonObject
                {
                    ["_mid"] = 3001, ["Id"] = 8101, ["Start"] = Db.Iso(Db.Maandag.AddDays(8).AddHours(16).ToUniversalTime()),
                    ["Einde"] = Db.Iso(Db.Maandag.AddDays(8).AddHours(17).ToUniversalTime()), ["Onderwerp"] = "Overleg mentoren",
                    ["Locaties"] = new JsonArray("B03"), ["_deelnemers"] = new JsonArray(3001, 3002)
                });
            }
            finally { Program.Gate.Release(); }

            using var app = new TeacherOnPhone();
            app.SignedIn().Tap("Rooster").WaitFor("Overleg mentoren").Settle().Tap("Overleg mentoren")
                .WaitFor("== < Afspraak ==").WaitFor("B03").WaitFor("J. Bakker, M. Jansen").Settle();
            app.Tap("Verwijderen").WaitFor("Afspraak verwijderen");
            Assert.True(Acr.UserDialogs.UserDialogs.Answer("Verwijderen"));
            app.WaitFor("== Rooster ==");
            // The delete reaches the server after the screen changes, so the test waits for it
            // first. Until doesn't fail, so the assert below does.
            Until(app, () => !Phone.All("docentAfspraken").Any(a => Db.I(a["Id"]) == 8101));
            Assert.DoesNotContain(Phone.All("docentAfspraken"), a => Db.I(a["Id"]) == 8101);
            Assert.DoesNotContain("Overleg mentoren", app.Settle().Screen);
        }

        // Last week's tuesday 4th hour: Eva absent, Sanne late, Eva's absence undone (present), the lesson
        // registered ("verantwoord") and its registrations taken over by the 5th hour of 4v2 that day.
        [Fact]
        public void Registering_a_lesson_marks_pupils_absent_and_late_undoes_one_verantwoordt_and_takes_over_to_the_next_hour()
        {
            // Hours 4 and 5 of 4v2 on last week's tuesday. Hour 5 receives the takeover.
            JsonObject les = Les(-1, 1, 4), volgende = Les(-1, 1, 5);
            int id = Db.I(les["Id"]), volgendeId = Db.I(volgende["Id"]);
            // The reason codes of one pupil in one lesson, sorted and comma-joined so the order in
            // which they were stored doesn't matter. It is empty when there are none.
            string Registraties(int lesId, int pid) => string.Join(",", Phone.All("lesregistraties")
                .Where(r => Db.I(r["_afspraak"]) == lesId && Db.I(r["_pid"]) == pid).Select(r => Db.I(r["_reden"])).OrderBy(r => r));

            using var app = new TeacherOnPhone();
            app.SignedIn().Tap("Rooster").WaitFor("4v2 - ne").Settle().Tap("4v2 - ne 2").WaitFor("Leerlingen & registreren").Settle()
                .Tap("Leerlingen & registreren").WaitFor("Eva de Boer").WaitFor("Sanne de Vries").Settle();
            app.Swipe("Eva de Boer").Tap("Absent").WaitFor("AB").Settle();
            app.Swipe("Sanne de Vries").Tap("Te laat").WaitFor("TL").Settle();
            // Eva (1004) has one registration; Sanne (1001) is checked below.
            Assert.Equal("101", Registraties(id, 1004));
            Assert.Equal("102,108", Registraties(id, 1001)); // te laat, and so present
            app.Swipe("Eva de Boer").Tap("Aanwezigheid");
            // Undoing the absence saves asynchronously. Eva then keeps only 108, which is also the
            // code Sanne has beside her lateness.
            Until(app, () => Registraties(id, 1004) == "108");
            Assert.DoesNotContain("AB", app.Settle().Screen);

            app.Tap("Verantwoord").WaitFor("[Verantwoord] | [Annuleren]");
            Assert.True(Acr.UserDialogs.UserDialogs.Answer("Verantwoord"));
            app.WaitFor("Registraties overnemen");
            // Overnemen copies this hour's registrations onto hour 5, which the last two asserts
            // read back.
            Assert.True(Acr.UserDialogs.UserDialogs.Answer("Overnemen"));
            app.WaitFor("De registraties zijn overgenomen").WaitFor("Vandaag verantwoord");
            Assert.Contains("Sanne de Vries", app.Settle().Screen);
            Assert.NotNull(Les(-1, 1, 4)["_verantwoordOp"]);
            Assert.Equal("102,108", Registraties(volgendeId, 1001));
            Assert.Equal("108", Registraties(volgendeId, 1004));
        }

        // Homework for next week's monday 1st hour: added, changed into a test, deleted; each time on the server.
        [Fact]
        public void Homework_for_a_lesson_is_added_changed_and_deleted()
        {
            // A function rather than a variable, so each check rereads the server's current copy
            // of the lesson.
            JsonObject Maandag() => Les(1, 0, 1);
            using var app = new TeacherOnPhone();
            app.SignedIn().Tap("Rooster").WaitFor("4v2 - ne").Settle().Tap("4v2 - ne 9").WaitFor(" december van 8:30")
                .WaitFor("Huiswerk & toetsen geven").Settle().Tap("Huiswerk & toetsen geven").WaitFor("Toetssoort");
            app.Type("Toetssoort", "Huiswerk").Type("EditHuiswerkOmschrijving", "Lees hoofdstuk 4").Tap("Gereed").WaitFor("Lees hoofdstuk 4");
            // InfoType goes 1 after homework, 2 after the test and 0 after deleting, each waited
            // for because saving is asynchronous.
            Until(app, () => Db.I(Maandag()["InfoType"]) == 1);
            Assert.Equal("Lees hoofdstuk 4", Db.S(Maandag()["Inhoud"]));

            app.Settle().Tap("Lees hoofdstuk 4").WaitFor("Toetssoort");
            app.Type("Toetssoort", "Proefwerk").Type("EditHuiswerkOmschrijving", "Proefwerk hoofdstuk 4").Tap("Gereed").WaitFor("Proefwerk hoofdstuk 4");
            Until(app, () => Db.I(Maandag()["InfoType"]) == 2);
            Assert.Equal("Proefwerk hoofdstuk 4", Db.S(Maandag()["Inhoud"]));

            app.Settle().Tap("Proefwerk hoofdstuk 4").WaitFor("Toetssoort");
            // A blank description removes the homework: InfoType back to 0 and Inhoud null.
            app.Type("Toetssoort", "Huiswerk").Type("EditHuiswerkOmschrijving", " ").Tap("Gereed").WaitFor("Huiswerk & toetsen geven");
            Until(app, () => Db.I(Maandag()["InfoType"]) == 0);
            Assert.Null(Db.S(Maandag()["Inhoud"]));
        }

        // The new appointment form refuses to save without a subject, asks before typed content is dropped and keeps its end
        // after its start; with a subject it is stored for him and listed.
        [Fact]
        public void A_new_appointment_needs_a_subject_and_is_then_stored_and_listed()
        {
            using var app = new TeacherOnPhone();
            app.SignedIn().Tap("Rooster").WaitFor("4v2 - ne").Settle().Tap("ActionButton").WaitFor("Afspraak aanmaken").Settle();
            // ScreenText.Tap reports instead of tapping, so the disabled button is checked without
            // opening a dialog.
            Assert.Equal("\"Opslaan\" cannot be tapped", Xamarin.Forms.Internals.ScreenText.Tap(Xamarin.Forms.Application.Current, "Opslaan"));
            Assert.DoesNotContain("[dialog]", app.Settle().Screen);
            app.Type("InhoudEditor", "Over het rapport").Tap("Annuleren").WaitFor("Wijzigingen ongedaan maken?"); // typed content isn't dropped unasked
            Assert.True(Acr.UserDialogs.UserDialogs.Answer("Nee"));
            app.Type("StartTimePicker", "23:30").WaitFor("Time: 23:59"); // a start after the end moves the end
            // The start is set before the end. Setting the end first, while the start still stands
            // at 23:30, would put it before the start.
            app.Type("Onderwerp", "Oudergesprek Lars").Type("Locatie", "Spreekkamer").Type("StartTimePicker", "14:00").Type("EndTimePicker", "15:00")
                .Tap("Opslaan").WaitFor("Afspraak aangemaakt").WaitFor("Oudergesprek Lars");
            var nieuw = Phone.All("docentAfspraken").Single(a => Db.S(a["Onderwerp"]) == "Oudergesprek Lars");
            Assert.Equal(3001, Db.I(nieuw["_mid"]));
            Assert.Equal("Spreekkamer", Db.S(nieuw["Locaties"][0]));
            // Stored as UTC; compared as local time, as the form took it.
            Assert.Equal(TimeSpan.FromHours(14), Db.D(nieuw["Start"]).ToLocalTime().TimeOfDay);
            Assert.Equal(TimeSpan.FromHours(1), Db.D(nieuw["Einde"]) - Db.D(nieuw["Start"]));
        }

        // A schedule change of today or the next school day, opened from the Start tab's changes, is marked read: the
        // server no longer lists it, so a fresh phone counts one change less.
        [Fact]
        public void A_schedule_change_opened_from_the_list_is_marked_read()
        {
            // Sums every "N roosterwijziging" on screen; the pattern also matches the plural. For
            // example, "2 roosterwijzigingen" and "1 roosterwijziging" give 3.
            static int Wijzigingen(AppOnPhone app) => Regex.Matches(app.WaitFor("roosterwijziging").WaitFor("Mededelingen").Settle().Screen, @"(\d+) roosterwijziging")
                .Sum(m => int.Parse(m.Groups[1].Value));
            int voor;
            using (var app = new TeacherOnPhone())
            {
                voor = Wijzigingen(app.SignedIn());
                app.Tap("ArrowIcon").WaitFor("== < Roosterwijzigingen ==").Settle();
                // Opens whichever kind of change the list has.
                app.Tap(app.Screen.Contains("Gewijzigd") ? "Gewijzigd" : "Verplaatst").WaitFor("== < Les ==").WaitFor("Leerlingen & registreren");
                Until(app, () => Phone.All("afspraken").Any(a => Db.B(a["_wijzigingGelezen"])));
                Assert.DoesNotContain("[dialog]", app.Settle().Screen);
            }
            // Exactly one change is marked read. Rows are counted by class and original start, so
            // entries of the same change count once.
            Assert.Single(Phone.All("afspraken").Where(a => Db.B(a["_wijzigingGelezen"])).Select(a => Db.S(a["_klas"]) + (a["_oud"] ?? a)["Start"]).Distinct());

            // A new phone, so the count comes from the server and not from the first phone's
            // caches.
            using var fresh = new TeacherOnPhone();
            Assert.Equal(voor - 1, Wijzigingen(fresh.SignedIn()));
        }
    }
}
