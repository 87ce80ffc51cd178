/*
 * UI tests for a parent account with two children, whose server records have ids 1001 and 1002;
 * the parent's is 2001. Shared helpers sign the parent in, preset the consent answers of child
 * 1002 on the server and pump the main thread. Each test drives screens by visible text and
 * automation ids. It checks results on screen or in the server's records, which it reads through
 * Phone.All. Several tests reuse the data folder of a disposed instance to start the app cold from
 * a push intent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.Json.Nodes;
using Android.Content;
using Firebase.Messaging;
using Magister.StubServer;
using Plugin.Toasts;
using Xamarin.Forms;
using Xunit;

namespace Magister.Tests
{
    // The parent's jobs: Petra (ouder/ouder) with her children Sanne (1001, 18+) and Daan (1002).
    [Collection("phone")]
    public class ParentJobTests
    {
        /// <summary>
        /// Sent as the Uuid of the parent's pushes and as the externeid parameter of the
        /// parent-evening app link.
        /// </summary>
        private const string PetraUuid = "a1d4c0de-2001-4a5b-8c7d-000000002001";

        // Daan's consents on the server: these questions answered, the others open.
        private static void DaanHeeftGeantwoord(params int[] vragen)
        {
            // Changes the server's answer array in place: every answer of person 1002 is removed
            // first, then one granted answer per given question is added.
            var antwoorden = Db.A("toestemmingAntwoorden");
            // ToList copies the matches first, so the array is not changed while it is being
            // enumerated.
            foreach (var a in Phone.All("toestemmingAntwoorden").Where(a => Db.I(a["_pid"]) == 1002).ToList()) antwoorden.Remove(a);
            // For example, passing only 1 leaves questions 2 and 3 open, which makes the app show
            // its consent prompt.
            foreach (var v in vragen) antwoorden.Add(new JsonObject { ["_pid"] = 1002, ["vraagId"] = v, ["Toestemming"] = true, ["DatumAangepast"] = "2020-01-01T00:00:00Z" });
        }

        /// <summary>
        /// Null when person 1002 has no answer to the question; otherwise the stored Toestemming
        /// flag.
        /// </summary>
        private static bool? DaanAntwoord(int vraag) =>
            Phone.All("toestemmingAntwoorden").FirstOrDefault(a => Db.I(a["_pid"]) == 1002 && Db.I(a["vraagId"]) == vraag)?["Toestemming"]?.GetValue<bool>();

        // the phone runs on for a while, or until `gone` is no longer shown
        private static void Pump(AppOnPhone app, double seconds, string gone = null)
        {
            var clock = Stopwatch.StartNew();
            // Without `gone` it runs for `seconds`; with `gone` the seconds are ignored and it
            // runs until the text disappears. So Pump(app, 2) runs the UI for two seconds.
            while (gone == null ? clock.Elapsed.TotalSeconds < seconds : app.Screen.Contains(gone))
            {
                // In both modes the test fails after 20 seconds, and the message includes the
                // current screen.
                Assert.True(clock.Elapsed.TotalSeconds < 20, "\"" + gone + "\" stays on the screen:\n" + app.Screen);
                Device.PumpMainThread();
                // Waits at most 50 ms for new main-thread work, so the loop neither spins nor
                // sleeps for long.
                Device.WaitForMainThreadWork(TimeSpan.FromMilliseconds(50));
            }
        }

        private static AppOnPhone ParentSignedIn(AppOnPhone app)
        {
            // Starts from the welcome screen of a fresh install and ends on the parent's child
            // picker.
            app.WaitFor("Door naar Magister").Tap("Door naar Magister").WaitFor("Wachtwoord");
            return app.Type("Gebruikersnaam", "ouder").Type("Wachtwoord", "ouder").Tap("Inloggen").WaitFor("Daan");
        }

        // with Daan's consents all answered (no nagger)
        private static AppOnPhone ParentOfDaan(AppOnPhone app)
        {
            // All three questions are answered before the child is picked, so the child opens
            // straight on the menu instead of the consent prompt.
            DaanHeeftGeantwoord(1, 2, 3);
            return ParentSignedIn(app).Tap("Daan").WaitFor("[menu]");
        }

        [Fact]
        public void Parent_adds_her_account_and_sees_her_children()
        {
            using var app = new AppOnPhone();
            ParentSignedIn(app).WaitFor("Petra de Vries").WaitFor("Sanne");
        }

        [Fact]
        public void Parent_switches_child_only_when_visible_and_switches_to_a_second_account()
        {
            // The server data is shared by the whole collection, so the finally block restores
            // this record even when a step fails.
            var sanne = Db.Persoon(1001);
            sanne["_oudersMogenGegevensZien"] = false;
            try
            {
                using var app = new AppOnPhone();
                ParentSignedIn(app).Tap("Sanne").WaitFor("Het kind Sanne is ouder dan 18 jaar.");
                // Dismisses the dialog about the child being over 18; the next step can then tap
                // the other child.
                Acr.UserDialogs.UserDialogs.Answer("Ok");
                DaanHeeftGeantwoord(1, 2, 3);
                app.Tap("Daan").Tap("menu").WaitFor("Ouder van Daan de Vries").Tap("OpenAccountsButton").WaitFor("AddAccountButton").Tap("AddAccountButton");
                app.WaitFor("Wachtwoord").Type("Gebruikersnaam", "leerling").Type("Wachtwoord", "leerling").Tap("Inloggen").WaitFor("[menu]");
                // From the pupil's menu the account list shows both accounts, and tapping the
                // parent brings back her child picker.
                app.Tap("menu").WaitFor("Het Voorbeeld College").Tap("OpenAccountsButton").WaitFor("Sanne de Vries").Tap("Petra de Vries").WaitFor("Daan");
            }
            finally { sanne["_oudersMogenGegevensZien"] = true; }
        }

        // Sanne signs in, then her mother adds her account on the same phone and picks Daan.
        private static AppOnPhone PupilAndParent(AppOnPhone app)
        {
            // Leaves two accounts on the phone: the pupil's, signed in first, and the parent's
            // with child 1002 chosen.
            app.SignIn("leerling").Tap("menu").WaitFor("Het Voorbeeld College").Tap("OpenAccountsButton").WaitFor("AddAccountButton").Tap("AddAccountButton");
            // Set before the parent signs in, so choosing the child skips the consent prompt.
            DaanHeeftGeantwoord(1, 2, 3);
            return app.WaitFor("Wachtwoord").Type("Gebruikersnaam", "ouder").Type("Wachtwoord", "ouder").Tap("Inloggen").WaitFor("Daan").Tap("Daan").WaitFor("Bijgewerkt");
        }

        [Fact]
        public void A_tapped_grade_push_for_the_pupil_starts_the_app_on_her_account_beside_her_mothers()
        {
            string data;
            using (var app = new AppOnPhone()) data = PupilAndParent(app).Data;
            // Carries the pupil's own uuid and the school's tenant id, so the app must pick the
            // pupil's account out of the two stored.
            var push = "{\"Type\":\"Cijfer\",\"PersoonType\":\"Leerling\",\"PersoonId\":\"1001\",\"Uuid\":\"" + Db.S(Db.Persoon(1001)["UuId"]) + "\",\"TenantId\":\"" + Db.S(Db.School["tenantId"]) + "\"}";
            using var cold = new AppOnPhone(Magister.Host.Program.PushIntent(push), data); // as the host's --push
            cold.WaitFor("Gelezen").Tap("Gelezen").WaitFor("Laatste cijfers").WaitFor("Werkstuk Gouden Eeuw").Tap("menu").WaitFor("Sanne de Vries");
            // The menu must belong to the pupil's own account, not to the parent's view of a
            // child.
            Assert.DoesNotContain("Ouder van", cold.Screen);
        }

        [Fact]
        public void A_second_lesson_link_after_one_that_switched_account_opens_the_second_lesson()
        {
            using var app = PupilAndParent(new AppOnPhone());
            // The agenda item id is appended below. The first link switches from the parent
            // account to the pupil's.
            const string link = "m6loapp://app?location=Huiswerk&userid=a1d4c0de-1001-4a5b-8c7d-000000001001&idagendaitem=";
            app.Activity.PerformNewIntent(new Intent(Intent.ActionView) { DataString = link + "901" });
            app.WaitFor("Tandartspraktijk Centrum");
            // Goes to the same running activity, and the second lesson's title must then appear.
            app.Activity.PerformNewIntent(new Intent(Intent.ActionView) { DataString = link + "902" });
            app.WaitFor("Studiedag: geen lessen");
        }

        [Fact]
        public void Logged_out_account_signs_in_again()
        {
            using var app = new AppOnPhone();
            ParentOfDaan(app).Open("Uitloggen").WaitFor("[dialog]");
            Acr.UserDialogs.UserDialogs.Answer("Uitloggen");
            // After logout the account stays listed, so signing in again only needs the password.
            app.WaitFor("uitgelogd").Tap("Petra de Vries").WaitFor("Wachtwoord").Type("Wachtwoord", "ouder").Tap("Inloggen").WaitFor("Daan");
            Assert.DoesNotContain("uitgelogd", app.Screen);
        }

        [Fact]
        public void Deleting_the_account_removes_it_from_the_phone()
        {
            using var app = new AppOnPhone();
            ParentOfDaan(app).Tap("menu").WaitFor("OpenAccountsButton").Tap("OpenAccountsButton").WaitFor("Verwijder").Tap("Verwijder");
            // Waits until the account name leaves the screen; it fails after 20 seconds.
            Pump(app, 0, gone: "Petra de Vries");
            app.WaitFor("Accounts");
        }

        [Fact]
        public void Consent_nagger_at_start_leads_through_the_wizard()
        {
            // Only question 1 is answered, so choosing the child brings up the consent prompt.
            DaanHeeftGeantwoord(1);
            using var app = new AppOnPhone();
            ParentSignedIn(app).Tap("Daan").WaitFor("Uw toestemming").WaitFor("Er zijn nog toestemmingsvragen").Tap("Doorgaan");
            // The two open questions are answered in the wizard, and both then read as granted on
            // the server.
            app.WaitFor("Naam in de schoolkrant").Tap("NotApproved").Tap("NotApproved").Tap("Klaar").WaitFor("Het is gelukt!");
            Assert.True(DaanAntwoord(2));
            Assert.True(DaanAntwoord(3));
        }

        [Fact]
        public void Parent_sees_child_details_and_changes_one_consent()
        {
            using var app = new AppOnPhone();
            ParentOfDaan(app).Open("Gegevens Daan").WaitFor("Daan de Vries").WaitFor("20241002");
            // Runs the UI for two seconds before the consents tab is opened.
            Pump(app, 2);
            app.Tap("Toestemmingen").WaitFor("Foto's op sociale media").Tap("Wijzig").WaitFor("Geef per onderdeel");
            app.Tap("NotDeclined").Tap("Opslaan").WaitFor("[Wijzig]");
            // The change reaches the server: question 1 is now not granted and question 2 is left
            // as it was.
            Assert.False(DaanAntwoord(1));
            Assert.True(DaanAntwoord(2));
        }

        [Fact]
        public void Parent_reports_her_child_sick_for_today()
        {
            if (DateTime.Today.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday) return; // reporting sick for today: school days only
            using var app = new AppOnPhone();
            ParentOfDaan(app).Open("Afwezigheid").WaitFor("Tandarts").Tap("Melden").WaitFor("Wanneer");
            app.Type("Opmerking", "koorts").Tap("Melden").WaitFor("Wilt u Daan ziek melden voor vandaag?");
            Acr.UserDialogs.UserDialogs.Answer("Akkoord");
            app.WaitFor("Ziek (koorts)");
            // The report must reach the server as an absence of person 1002, with the comment in
            // its description.
            Assert.Contains(Phone.All("absenties"), a => Db.I(a["_pid"]) == 1002 && Db.S(a["Omschrijving"]) == "Ziek (koorts)");
        }

        [Fact]
        public void Parent_views_and_edits_her_own_details()
        {
            using var app = new AppOnPhone();
            ParentOfDaan(app).Open("Mijn gegevens").WaitFor("06-87654321").Tap("Wijzig").WaitFor("Bewerken");
            app.Type("EmailEntry", "petra@nieuw.example").Tap("Opslaan").WaitFor("Mijn account").WaitFor("petra@nieuw.example");
            // Reads the server profile of person 2001, so the edit must have been sent and not
            // only shown.
            Assert.Equal("petra@nieuw.example", Db.S(Db.Persoon(2001)["_profiel"]["EmailAdres"]));
        }

        [Fact]
        public void Parent_evening_from_an_app_link_cancel_then_register()
        {
            using var app = new AppOnPhone();
            // The link carries the evening id, the invitation id and the parent's uuid, and it is
            // delivered as a new intent to the running activity.
            ParentOfDaan(app).Activity.PerformNewIntent(new Intent(Intent.ActionView)
                { DataString = "https://magister.school-portal.example/applink?location=Ouderavond&ouderavondid=1&uitnodigingid=21&externeid=" + PetraUuid });
            app.WaitFor("Ouderavond voorjaar").WaitFor("vanaf 19:00 uur").WaitFor("Je bent uitgenodigd").Tap("Afmelden").WaitFor("[dialog]");
            Acr.UserDialogs.UserDialogs.Answer("Ok");
            app.WaitFor("Je bent afgemeld").Tap("Kies uw beschikbaarheid").WaitFor("Wanneer bent u beschikbaar?").Tap("19:00 - 21:00").Tap("<");
            app.WaitFor("Daan Pieter").Tap("Daan Pieter").WaitFor("L. Mulder");
            Assert.Null(Xamarin.Forms.Internals.ScreenText.Select(Xamarin.Forms.Application.Current, "L. Mulder"));
            app.Tap("<").WaitFor("1 gesprek").Tap("Versturen").WaitFor("De gesprekken zijn ingeroosterd").WaitFor("B04");
            // The registration is stored on the server under the parent's id 2001.
            Assert.Contains(Phone.All("ouderavondInschrijvingen"), i => Db.I(i["IdPersoon"]) == 2001);
        }

        [Fact]
        public void Grade_push_opens_the_childs_latest_grades_on_a_cold_start_and_while_running()
        {
            // Builds a Firebase messaging intent whose string extras are the push fields; `kind`
            // becomes the child's PersoonId.
            Intent Push(string kind)
            {
                var push = new Intent("com.google.firebase.MESSAGING_EVENT");
                foreach (var (k, v) in new[] { ("Type", "Cijfer"), ("PersoonType", "Ouder"), ("PersoonId", kind), ("Uuid", PetraUuid), ("TenantId", Db.S(Db.School["tenantId"])) })
                    push.PutExtra(k, v);
                return push;
            }
            string data;
            using (var app = new AppOnPhone()) data = ParentOfDaan(app).Data;
            using (var onbekend = new AppOnPhone(Magister.Host.Program.PushIntent("{\"Type\":\"Nieuws\",\"PersoonId\":\"1002\"}"), data))
                onbekend.WaitFor("[menu]"); // a push of a type that the app doesn't know starts it as usual
            // The first push starts the app cold for child 1001 and the second arrives while it
            // runs for child 1002. Each push must switch the menu to that child.
            using var cold = new AppOnPhone(Push("1001"), data);
            cold.WaitFor("Gelezen").Tap("Gelezen").WaitFor("Laatste cijfers").WaitFor("Werkstuk Gouden Eeuw").Tap("menu").WaitFor("Gegevens Sanne");
            cold.Activity.PerformNewIntent(Push("1002"));
            cold.WaitFor("Toets de cel").Tap("menu").WaitFor("Gegevens Daan");
        }

        [Fact]
        public void The_phone_is_registered_for_push_and_a_grade_message_in_front_opens_the_other_childs_grades()
        {
            // True while the server holds an fcm installation of person 2001 with this handle.
            bool Installed(string handle) => Phone.All("installaties").Any(i => Db.I(i["_pid"]) == 2001 && Db.S(i["handle"]) == handle && Db.S(i["platform"]) == "fcm");
            // Same loop as Pump, but it waits for a condition instead of screen text.
            void Until(AppOnPhone app, Func<bool> done)
            {
                var clock = Stopwatch.StartNew();
                while (!done())
                {
                    Assert.True(clock.Elapsed.TotalSeconds < 20, "still waiting; the screen shows:\n" + app.Screen);
                    Device.PumpMainThread();
                    Device.WaitForMainThreadWork(TimeSpan.FromMilliseconds(50));
                }
            }
            using var app = new AppOnPhone();
            // The token is handed out before sign-in, and its registration is awaited once the
            // parent reaches the menu.
            var token = FirebaseMessagingService.HandOutToken();
            Until(ParentOfDaan(app), () => Installed(token));

            // A general message that arrives while the app is in front is shown as a dialog, which
            // the next step dismisses.
            FirebaseMessagingService.Deliver(new Dictionary<string, string> { ["Type"] = "Algemeen", ["Title"] = "Schoolnieuws", ["Message"] = "Morgen geen lessen" });
            app.WaitFor("Morgen geen lessen");
            Acr.UserDialogs.UserDialogs.Answer("Ok");
            FirebaseMessagingService.Deliver(new Dictionary<string, string> { ["Type"] = "Cijfer", ["PersoonType"] = "Ouder", ["PersoonId"] = "1001", ["Uuid"] = PetraUuid, ["TenantId"] = Db.S(Db.School["tenantId"]), ["Title"] = "Nieuw cijfer", ["Message"] = "Sanne heeft een cijfer" });
            // The grade message for the other child arrives as a toast only; the grades page must
            // not open until the toast is clicked.
            Until(app, () => ToastNotification.Delivered.Any(n => n.Title == "Nieuw cijfer"));
            Assert.DoesNotContain("Laatste cijfers", app.Screen);
            ToastNotification.Answer(NotificationAction.Clicked);
            app.WaitFor("Werkstuk Gouden Eeuw").Open("Uitloggen").WaitFor("[dialog]");
            Acr.UserDialogs.UserDialogs.Answer("Uitloggen");
            // Logging out must remove the installation from the server again.
            Until(app.WaitFor("uitgelogd"), () => !Installed(token));
        }
    }
}
