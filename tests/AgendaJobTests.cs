/*
 * Each test starts a fresh AppOnPhone, signs in as the pupil account "leerling", and drives the
 * agenda screens by tapping and typing on-screen text. It either waits for expected text or polls
 * the stub server's records, read through Phone.All and the Db helpers, until the app's background
 * writes show up. The "phone" collection keeps xUnit from running these tests in parallel with
 * each other. That matters because AppOnPhone replaces process-wide state: the synchronization
 * context, the Rx main-thread scheduler and the data directory.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Android.Content;
using Magister.StubServer;
using Xunit;

namespace Magister.Tests
{
    // Agenda, lessons, homework, keuzewerktijd, attachments and app links (jobs C2-C7, C24, A5) as pupil Sanne.
    [Collection("phone")]
    public class AgendaJobTests
    {
        /// <summary>
        /// Picks the first agenda item of person 1001 whose Inhoud contains the text; a missing
        /// Inhoud counts as empty, and First throws when no item matches.
        /// </summary>
        static JsonObject Les(string inhoud) => Phone.All("afspraken").First(a => a["_pid"]?.GetValue<int>() == 1001 && (Db.S(a["Inhoud"]) ?? "").Contains(inhoud));

        // Lets the app run until `done` holds (or the seconds have passed).
        static void Until(AppOnPhone app, System.Func<bool> done, int seconds = 10)
        {
            // Unlike WaitFor, this never fails on timeout; it simply stops pumping, so the
            // caller's following assert reports the failure. With done = () => false it acts as a
            // fixed pause of the given seconds, still pumping the main thread.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done() && clock.Elapsed.TotalSeconds < seconds)
            {
                Xamarin.Forms.Device.PumpMainThread();
                // Blocks up to 50 ms for queued main-thread work, so the loop neither spins nor
                // stalls while server replies arrive.
                Xamarin.Forms.Device.WaitForMainThreadWork(System.TimeSpan.FromMilliseconds(50));
            }
        }

        [Fact]
        public void Agenda_shows_the_lessons_of_the_day_picked_in_the_week_navigator()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Tap("ma").WaitFor("wi - JAN - 4v2 (B03)").WaitFor("bio - VIS - 4v2 (C01)");
        }

        [Fact]
        public void Tapping_a_lesson_shows_its_details()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Tap("ma").WaitFor("bio - VIS - 4v2 (C01)").Tap("bio - VIS - 4v2 (C01)")
                .WaitFor("Lesinformatie").WaitFor("Biologie").WaitFor("A. Visser");
        }

        [Fact]
        public void New_personal_appointment_is_saved_on_the_server()
        {
            using var app = new AppOnPhone();
            // After Opslaan, seeing the menu marker again means the editor page has closed.
            app.SignIn("leerling").WaitFor("Bijgewerkt").Tap("Nieuw").WaitFor("Onderwerp")
                .Type("Onderwerp", "Bijles wiskunde").Type("Locatie", "Thuis")
                .Type("Van", "16:00").Type("Tot", "17:00").Tap("Opslaan").WaitFor("[menu]");
            // The save reaches the server asynchronously, so the record is polled for before
            // Single, which fails if the appointment was stored twice.
            Until(app, () => Phone.All("afspraken").Any(a => Db.S(a["Omschrijving"]) == "Bijles wiskunde"));
            var nieuw = Phone.All("afspraken").Single(a => Db.S(a["Omschrijving"]) == "Bijles wiskunde");
            Assert.Equal(1001, Db.I(nieuw["_pid"]));
            // The form's "Locatie" field is stored under the server key "Lokatie".
            Assert.Equal("Thuis", Db.S(nieuw["Lokatie"]));
        }

        [Fact]
        public void Own_appointment_is_edited_and_deleted_from_its_toolbar_icons()
        {
            // The shared Db is only changed while holding Program.Gate, and the finally releases
            // it even if the Add throws.
            Program.Gate.Wait();
            try
            {
                // Seeds an appointment of person 1001 from 06:00 to 06:30 local time today,
                // converted to UTC for Db.Iso. This makes it appear on the agenda's opening day.
                Db.A("afspraken").Add(new JsonObject
                {
                    ["_pid"] = 1001, ["Id"] = 8901, ["Type"] = 1, ["Status"] = 2, ["WeergaveType"] = 3, ["Omschrijving"] = "Fysiotherapie", ["Lokatie"] = "Praktijk",
                    ["Start"] = Db.Iso(System.DateTime.Today.AddHours(6).ToUniversalTime()), ["Einde"] = Db.Iso(System.DateTime.Today.AddHours(6.5).ToUniversalTime()),
                    ["Vakken"] = new JsonArray(), ["Docenten"] = new JsonArray(), ["Lokalen"] = new JsonArray(), ["Bijlagen"] = new JsonArray()
                });
            }
            finally { Program.Gate.Release(); }
            using var app = new AppOnPhone();
            app.SignIn("leerling").WaitFor("Fysiotherapie").Tap("Fysiotherapie").WaitFor("Lesinformatie").Tap("ic_mode_edit_white_24dp").WaitFor("Bewerken")
                .Type("Onderwerp", "Orthodontist").Type("Van", "07:00").Type("Tot", "07:45").Tap("Opslaan").WaitFor("07:00 - 07:45");
            // Returns null once the appointment is gone, which is the deletion check below; a
            // duplicate Id would make SingleOrDefault throw.
            JsonObject Afspraak() => Phone.All("afspraken").SingleOrDefault(a => Db.I(a["Id"]) == 8901);
            Until(app, () => Db.S(Afspraak()["Omschrijving"]) == "Orthodontist");
            var afspraak = Afspraak();
            Assert.Equal("Orthodontist", Db.S(afspraak["Omschrijving"]));
            // Start is stored in UTC, so it is turned back to local time before comparing with the
            // 07:00 typed into the form.
            Assert.Equal(System.DateTime.Today.AddHours(7), Db.D(afspraak["Start"]).ToLocalTime());
            app.Tap("ic_delete_white_24dp").WaitFor("[dialog]");
            // Confirms the delete dialog that the trash icon opened.
            Acr.UserDialogs.UserDialogs.Answer("Ok");
            Until(app, () => Afspraak() == null);
            Assert.Null(Afspraak());
        }

        [Fact]
        public void Homework_of_a_lesson_can_be_marked_done()
        {
            using var app = new AppOnPhone();
            var les = Les("Opgaven 12 t/m 20");
            // The seeded state is read first so the test toggles whichever way it starts. From off
            // it expects the confirmation text; from on it expects the switch to show off.
            var voor = Db.B(les["Afgerond"]);
            app.SignIn("leerling").Tap("di").WaitFor("wi - JAN - 4v2 (B03)").Tap("wi - JAN - 4v2 (B03)")
                .WaitFor("Opgaven 12 t/m 20").Tap("Opgaven 12 t/m 20").WaitFor("Switch: " + (voor ? "on" : "off"));
            Until(app, () => false, 2); // the page refreshes the homework first (a toggle during that refresh is dropped)
            app.Tap("Switch").WaitFor(voor ? "Switch: off" : "Huiswerk is afgerond.");
            // The assert must wait for the app to write the new Afgerond value back to the server.
            Until(app, () => Db.B(les["Afgerond"]) != voor);
            Assert.Equal(!voor, Db.B(les["Afgerond"]));
        }

        [Fact]
        public void Pupil_enrols_for_the_second_choice_of_next_weeks_keuzewerktijd()
        {
            using var app = new AppOnPhone();
            // Moves to next week, opens Thursday's keuzewerktijd and ticks the icon of the second
            // listed choice.
            app.SignIn("leerling").Tap("VolgendeWeekButton").Tap("do").WaitFor("Keuzewerktijd  14:20").Tap("Keuzewerktijd  14:20")
                .WaitFor("Inschrijven").Tap("Inschrijven").WaitFor("Biologie practicum").Tap("VinkjeIcon 2");
            app.Tap("<").WaitFor("KWT - Biologie practicum");
            var keuzes = Phone.All("keuzewerktijd").Single(k => Db.I(k["_afspraakId"]) == 903)["Keuzes"].AsArray();
            // Enrolment shows as Status 1 on the chosen option of record 903, while the other
            // choice stays at 0.
            Assert.Equal(1, Db.I(keuzes.Single(k => Db.S(k["Omschrijving"]) == "Biologie practicum")["Status"]));
            Assert.Equal(0, Db.I(keuzes.Single(k => Db.S(k["Omschrijving"]) == "Huiswerkbegeleiding")["Status"]));
        }

        [Fact]
        public void Homework_overview_lists_this_weeks_homework()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Open("Huiswerk").WaitFor("Huiswerkoverzicht")
                .WaitFor("Opgaven 12 t/m 20 van paragraaf 4.2.").WaitFor("Proefwerk hoofdstuk 4: goniometrie.");
        }

        [Fact]
        public void Attachment_of_a_lesson_opens_on_the_phone()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Tap("di").WaitFor("wi - JAN - 4v2 (B03)").Tap("wi - JAN - 4v2 (B03)")
                .WaitFor("Uitwerkingen 4.1.pdf").Tap("Uitwerkingen 4.1.pdf"); // the first tap downloads it
            Until(app, () => false, 2);
            // The activity count is taken before the second tap, so Skip(voor) isolates exactly
            // the activity it starts; Single fails if it starts none or several.
            var voor = Android.Content.Context.StartedActivities.Count;
            app.Tap("Uitwerkingen 4.1.pdf"); // a downloaded attachment is handed to another app (the chooser for a VIEW of the pdf)
            Until(app, () => Android.Content.Context.StartedActivities.Count > voor);
            var view = Android.Content.Context.StartedActivities.Skip(voor).Single().Target;
            Assert.Equal(Intent.ActionView, view.Action);
            // The space in the file name appears percent-encoded in the data URI.
            Assert.EndsWith("Uitwerkingen%204.1.pdf", view.DataString);
        }

        [Fact]
        public void App_links_open_a_lesson_and_an_assignment()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").WaitFor("Bijgewerkt");
            // Appended to both links below.
            const string user = "&userid=a1d4c0de-1001-4a5b-8c7d-000000001001";
            // Hands the app a VIEW intent as if the link had been opened from outside, the same
            // path AppOnPhone uses for browser redirects.
            app.Activity.PerformNewIntent(new Intent(Intent.ActionView) { DataString = "m6loapp://app?location=Huiswerk&idagendaitem=901" + user });
            app.WaitFor("Tandarts").WaitFor("Tandartspraktijk Centrum");
            app.Activity.PerformNewIntent(new Intent(Intent.ActionView) { DataString = "m6loapp://app?location=Opdracht&idopdracht=9801" + user });
            app.WaitFor("Boekverslag Het Gouden Ei").WaitFor("Schrijf een boekverslag van minimaal 800 woorden.");
        }
    }
}
