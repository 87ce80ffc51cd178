/*
 * End-to-end xUnit tests that run the app as a signed-in pupil against stub server data. Each test
 * drives the screen through an AppOnPhone by tapping, typing and waiting for text, answers pop-up
 * dialogs through UserDialogs.Answer, and then checks what reached the stub store through
 * Phone.All and Db. Because the app works asynchronously, each server-side check first polls with
 * Until and only then asserts, so a timeout surfaces as an assertion failure. Tests that depend on
 * a message's read state set it themselves first. The "phone" collection keeps them from running
 * in parallel with other tests in that collection.
 */
using System.Linq;
using Magister.StubServer;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace Magister.Tests
{
    // Messages (the Magister pages from the menu, the DravaRel ones from the push), grades, absences, assignments, study guides, materials, sources, my details, themes, about,
    // the main menu and logging out (jobs C8-C12, C15, C16, C19-C22, C25, C26, C30, B5) as pupil Sanne.
    [Collection("phone")]
    public class PupilJobTests
    {
        /// <summary>
        /// Finds a message of person 1001 by exact subject; First throws when none matches.
        /// </summary>
        static System.Text.Json.Nodes.JsonObject Bericht(string onderwerp) => Phone.All("berichten").First(b => Db.I(b["_pid"]) == 1001 && Db.S(b["Onderwerp"]) == onderwerp);

        /// <summary>
        /// Polls done until it returns true or the seconds run out, pumping queued main-thread work
        /// and waiting up to 50 ms between checks. It returns quietly on timeout, so callers assert
        /// afterwards; Until(() =&gt; false, 2) just keeps the main thread running for two seconds.
        /// </summary>
        static void Until(System.Func<bool> done, int seconds = 10)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done() && clock.Elapsed.TotalSeconds < seconds)
            {
                Device.PumpMainThread();
                Device.WaitForMainThreadWork(System.TimeSpan.FromMilliseconds(50));
            }
        }

        // Waits until the page is no longer busy (its commands refuse while it is).
        static AppOnPhone Idle(AppOnPhone app)
        {
            // Gives up quietly after Until's default ten seconds, like Until itself.
            Until(() => !app.Screen.Contains("(busy)") && !app.Screen.Contains("(loading...)") && !app.Screen.Contains("(disabled)"));
            return app;
        }

        // The Bericht push for Sanne's message `id`: it opens the DravaRel message pages.
        static Android.Content.Intent BerichtPush(int id)
        {
            // The extras name the pupil's person type and id, their Uuid and the school's tenant
            // id from the stub data; NavigationInfo carries the message id to open.
            var push = new Android.Content.Intent("com.google.firebase.MESSAGING_EVENT");
            foreach (var (k, v) in new[] { ("Type", "Bericht"), ("PersoonType", "Leerling"), ("PersoonId", "1001"), ("Uuid", Db.S(Db.Persoon(1001)["UuId"])), ("TenantId", Db.S(Db.School["tenantId"])), ("NavigationInfo", id.ToString()) })
                push.PutExtra(k, v);
            return push;
        }

        // Menu -> Berichten: the Magister message pages, opened on the inbox.
        static AppOnPhone Postvak(AppOnPhone app, string toont) => Idle(app.SignIn("leerling").Open("Berichten").WaitFor("== < Postvak IN ==").WaitFor(toont));

        // Wijzig, then taps a row: selects it for the buttons below the list (once the list has come back from the server).
        static AppOnPhone Kies(AppOnPhone app, string rij) => Idle(app.Settle()).Tap("Wijzig").Settle().Tap(rij);

        // Adds a teacher as recipient through the contact search.
        static AppOnPhone Ontvanger(AppOnPhone app, string zoek, string naam) =>
            app.Tap("Aan").WaitFor("Contact zoeken").Type("Leerling", "Personeel").Type("Zoeken..", zoek).WaitFor(naam).Tap(naam).WaitFor("Stuur").WaitFor(naam);

        [Fact]
        public void Messages_open_from_the_menu_on_the_inbox_and_the_folders_show_their_unread_counts_and_lists()
        {
            // Makes sure at least one inbox message is unread, so the expected count is at least
            // one.
            Bericht("Inhaalmoment proefwerk")["IsGelezen"] = false;
            // MapId 1 is the inbox: the move test checks MapId 1 after moving a message back to
            // Postvak IN. The expected label is built from this count, e.g. three unread gives
            // "Postvak IN(3)".
            var ongelezen = Phone.All("berichten").Count(b => Db.I(b["_pid"]) == 1001 && Db.I(b["MapId"]) == 1 && !Db.B(b["IsGelezen"]));
            using var app = new AppOnPhone();
            Postvak(app, "Leeslijst").WaitFor("Inhaalmoment proefwerk").Tap("<").WaitFor("Postvak IN(" + ongelezen + ")").WaitFor("Mededelingen(1)").WaitFor("Bewaard");
            // Each tuple is a folder and two messages it must list; "<" returns to the folder
            // overview before the next one.
            foreach (var (map, a, b) in new[] { ("Verzonden items", "Vraag over werkstuk", "Aanmelding schaaktoernooi"),
                         ("Verwijderde items", "Fietsenstalling dicht", "Sportdag verplaatst"), ("Mededelingen", "Roosterwijziging volgende week", "Schoolfoto's") })
                Idle(app.Tap(map).WaitFor("== < " + map + " ==").WaitFor(a).WaitFor(b)).Tap("<").WaitFor("Postbussen");
        }

        [Fact]
        public void A_message_is_read_and_its_attachment_opens_on_the_phone()
        {
            // Reset to unread so the test can see that opening the message marks it read on the
            // server.
            Bericht("Leeslijst")["IsGelezen"] = false;
            using var app = new AppOnPhone();
            Postvak(app, "Leeslijst").Tap("Leeslijst").WaitFor("In de bijlage vind je de leeslijst");
            Until(() => Db.B(Bericht("Leeslijst")["IsGelezen"]));
            Assert.True(Db.B(Bericht("Leeslijst")["IsGelezen"]));
            app.WaitFor("Leeslijst 4vwo.pdf").Tap("Leeslijst 4vwo.pdf"); // the first tap downloads it
            // Pumps for two seconds so the download can finish before the second tap.
            Until(() => false, 2);
            // Counting activities before the tap lets Skip and Single pick exactly the one this
            // tap starts; its data string ends with the file name URL-encoded, the space as %20.
            var voor = Android.Content.Context.StartedActivities.Count;
            app.Tap("Leeslijst 4vwo.pdf");
            Until(() => Android.Content.Context.StartedActivities.Count > voor);
            Assert.EndsWith("Leeslijst%204vwo.pdf", Android.Content.Context.StartedActivities.Skip(voor).Single().Target.DataString);
        }

        [Fact]
        public void A_message_is_deleted_from_its_page_and_then_for_good_from_the_deleted_items()
        {
            using var app = new AppOnPhone();
            // Deleting from the open message returns to the inbox and moves the message to MapId
            // 3, the deleted items.
            Idle(Postvak(app, "Gymkleding").Tap("Gymkleding").WaitFor("Neem morgen je gymkleding mee.")).Tap("Verwijder").WaitFor("== < Postvak IN ==");
            Until(() => Db.I(Bericht("Gymkleding")["MapId"]) == 3);
            Assert.Equal(3, Db.I(Bericht("Gymkleding")["MapId"]));

            // Deleting again from the deleted items asks for permanent deletion; after "Ok" the
            // record must vanish from the data entirely.
            Kies(app.Tap("<").WaitFor("Verwijderde items").Tap("Verwijderde items").WaitFor("Gymkleding"), "Gymkleding").Tap("Verwijder").WaitFor("definitief verwijderen?");
            Acr.UserDialogs.UserDialogs.Answer("Ok");
            Until(() => !Phone.All("berichten").Any(b => Db.S(b["Onderwerp"]) == "Gymkleding"));
            Assert.DoesNotContain(Phone.All("berichten"), b => Db.S(b["Onderwerp"]) == "Gymkleding");
        }

        [Fact]
        public void A_message_is_moved_to_another_folder_marked_unread_and_moved_back()
        {
            using var app = new AppOnPhone();
            // "Opties" opens a choice answered with "Verplaats"; the folder list then picks
            // Bewaard, which is MapId 100 in the data.
            Idle(Postvak(app, "Kluissleutel").Tap("Kluissleutel").WaitFor("ophalen bij de")).Tap("Opties").WaitFor("Verplaats");
            Acr.UserDialogs.UserDialogs.Answer("Verplaats");
            app.WaitFor("Postbussen").WaitFor("Bewaard").Settle().Tap("Bewaard").WaitFor("== < Postvak IN ==");
            Until(() => Db.I(Bericht("Kluissleutel")["MapId"]) == 100);
            Assert.Equal(100, Db.I(Bericht("Kluissleutel")["MapId"]));

            // Marked unread through the Markeer choice, then moved back through the toolbar into
            // the inbox, MapId 1.
            Kies(app.Tap("<").WaitFor("Bewaard").Tap("Bewaard").WaitFor("Kluissleutel"), "Kluissleutel").Tap("Markeer").WaitFor("Ongelezen");
            Acr.UserDialogs.UserDialogs.Answer("Ongelezen");
            Until(() => !Db.B(Bericht("Kluissleutel")["IsGelezen"]));
            Assert.False(Db.B(Bericht("Kluissleutel")["IsGelezen"]));

            Kies(app, "Kluissleutel").Tap("Verplaats").WaitFor("Postbussen").Settle().Tap("Postvak IN").WaitFor("== < Bewaard ==");
            Until(() => Db.I(Bericht("Kluissleutel")["MapId"]) == 1);
            Assert.Equal(1, Db.I(Bericht("Kluissleutel")["MapId"]));
        }

        [Fact]
        public void A_folder_is_made_renamed_and_deleted()
        {
            // FirstOrDefault gives null for a missing folder, which the waits and asserts below
            // rely on.
            static System.Text.Json.Nodes.JsonObject Map(string naam) => Phone.All("mappen").FirstOrDefault(m => Db.I(m["_pid"]) == 1001 && Db.S(m["Naam"]) == naam);
            using var app = new AppOnPhone();
            Idle(Postvak(app, "Leeslijst").Tap("<").WaitFor("Postbussen").Settle()).Tap("Nieuw").WaitFor("Map toevoegen");
            Acr.UserDialogs.UserDialogs.Answer("Schoolreis");
            Until(() => Map("Schoolreis") != null);
            Assert.NotNull(Map("Schoolreis"));

            Kies(app.WaitFor("Schoolreis"), "Schoolreis").Tap("Hernoem").WaitFor("Map hernoemen");
            Acr.UserDialogs.UserDialogs.Answer("Excursies");
            Until(() => Map("Excursies") != null);
            Assert.Null(Map("Schoolreis"));

            Kies(app.WaitFor("Excursies"), "Excursies").Tap("Verwijder").WaitFor("De map Excursies verwijderen?"); // first to the deleted items
            Acr.UserDialogs.UserDialogs.Answer("Ok");
            // The first delete only moves the folder under ParentId 3, the deleted items; the
            // second delete removes it.
            Until(() => Db.I(Map("Excursies")?["ParentId"]) == 3);
            Kies(app, "Excursies").Tap("Verwijder").WaitFor("De map Excursies definitief verwijderen?");
            Acr.UserDialogs.UserDialogs.Answer("Ok");
            Until(() => Map("Excursies") == null);
            Assert.Null(Map("Excursies"));
        }

        [Fact]
        public void Message_push_opens_the_DravaRel_message_read_its_inbox_deletes_and_the_folders_show()
        {
            Bericht("Inhaalmoment proefwerk")["IsGelezen"] = false;
            using var app = new AppOnPhone();
            // PerformNewIntent delivers the push to the running activity after sign-in; id 4001
            // opens that message directly.
            app.SignIn("leerling").Activity.PerformNewIntent(BerichtPush(4001));
            app.WaitFor("Je kunt het gemiste proefwerk inhalen");
            Until(() => Db.B(Bericht("Inhaalmoment proefwerk")["IsGelezen"]));
            Assert.True(Db.B(Bericht("Inhaalmoment proefwerk")["IsGelezen"]));

            // Back leads to the inbox of the pushed pages; swiping a row and choosing Verwijderen
            // moves it to MapId 3.
            Idle(app.Tap("<").WaitFor("Excursie Rijksmuseum"));
            app.Swipe("Excursie Rijksmuseum").Tap("Verwijderen");
            Until(() => Db.I(Bericht("Excursie Rijksmuseum")["MapId"]) == 3);
            Assert.Equal(3, Db.I(Bericht("Excursie Rijksmuseum")["MapId"]));

            app.Tap("<").WaitFor("Verzonden items").Tap("Verzonden items").WaitFor("Vraag over werkstuk");
        }

        [Fact]
        public void New_message_to_two_teachers_found_by_contact_search_and_refused_without_recipient_or_subject()
        {
            // MapId 2 holds sent messages, so this count grows only when a send reaches the
            // server.
            static int Verzonden() => Phone.All("berichten").Count(b => Db.I(b["_pid"]) == 1001 && Db.I(b["MapId"]) == 2);
            var voor = Verzonden();
            using var app = new AppOnPhone();
            Postvak(app, "Leeslijst").Tap("Nieuw").WaitFor("Stuur").Type("Onderwerp", "Excursie naar Amsterdam").Type("NieuweInhoudEntry", "Gaan we met de trein?");
            app.Tap("Stuur").Settle().WaitFor("Stuur"); // no recipient
            Ontvanger(Ontvanger(app, "Jans", "M. Jansen"), "Smi", "K. Smit").Type("Onderwerp", "").Tap("Stuur").Settle().WaitFor("Stuur"); // no subject
            // Neither refused attempt may have stored a message.
            Assert.Equal(voor, Verzonden());

            app.Type("Onderwerp", "Excursie naar Amsterdam").Tap("Stuur").WaitFor("== < Postvak IN ==");
            Until(() => Verzonden() > voor);
            var verzonden = Bericht("Excursie naar Amsterdam");
            // Assert.Equal compares in order, so the recipients must be stored as added: the first
            // search result (3002) before the second (3005).
            Assert.Equal(new[] { 3002, 3005 }, ((System.Text.Json.Nodes.JsonArray)verzonden["_aan"]).Select(Db.I));
            Assert.Contains("Gaan we met de trein?", Db.S(verzonden["Inhoud"]));
        }

        [Fact]
        public void A_message_is_answered_and_forwarded()
        {
            using var app = new AppOnPhone();
            // Answering prefills "RE: " and the sender as recipient, so only the body is typed;
            // the single stored recipient 3001 is that sender.
            Idle(Postvak(app, "Leeslijst").Tap("Leeslijst").WaitFor("Leeslijst 4vwo.pdf")).Tap("Beantwoord").WaitFor("RE: Leeslijst").WaitFor("J. Bakker")
                .Type("NieuweInhoudEntry", "Dank u, ik begin met Max Havelaar.").Tap("Stuur").WaitFor("Stuur door");
            Until(() => Phone.All("berichten").Any(b => Db.S(b["Onderwerp"]) == "RE: Leeslijst"));
            Assert.Equal(3001, Db.I(((System.Text.Json.Nodes.JsonArray)Bericht("RE: Leeslijst")["_aan"]).Single()));

            // The forward keeps no recipient, so exactly one is added by search; the stored body
            // must still contain the original message text.
            Ontvanger(Idle(app).Tap("Stuur door").WaitFor("FW: Leeslijst"), "Smi", "K. Smit").Type("NieuweInhoudEntry", "Voor het werkstuk.").Tap("Stuur").WaitFor("Stuur door");
            Until(() => Phone.All("berichten").Any(b => Db.S(b["Onderwerp"]) == "FW: Leeslijst"));
            var doorgestuurd = Bericht("FW: Leeslijst");
            Assert.Equal(3005, Db.I(((System.Text.Json.Nodes.JsonArray)doorgestuurd["_aan"]).Single()));
            Assert.Contains("In de bijlage vind je de leeslijst", Db.S(doorgestuurd["Inhoud"]));
        }

        [Fact]
        public void New_message_is_sent_to_a_teacher_from_the_pushed_DravaRel_inbox()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Activity.PerformNewIntent(BerichtPush(4002));
            // The pushed pages' action button opens a different compose screen with its own
            // fields: the recipient is typed into Aan and Verzend sends.
            Idle(app.WaitFor("In de bijlage vind je de leeslijst").Tap("<").WaitFor("Leeslijst")).Tap("ActionButton").WaitFor("Nieuw bericht")
                .Type("Aan", "Jans").WaitFor("Mirjam Jansen").Tap("Mirjam Jansen").Type("Onderwerp", "Vraag over het inhaalmoment").Type("NieuwBerichtEditor", "Wanneer is het inhaalmoment?").Tap("Verzend");
            Until(() => Phone.All("berichten").Any(b => Db.S(b["Onderwerp"]) == "Vraag over het inhaalmoment"));
            var verzonden = Bericht("Vraag over het inhaalmoment");
            // The sent copy lands in MapId 2, and the recipient found by the same search is again
            // id 3002.
            Assert.Equal(2, Db.I(verzonden["MapId"]));
            Assert.Equal(3002, Db.I(((System.Text.Json.Nodes.JsonArray)verzonden["_aan"])[0]));
            Assert.Contains("Wanneer is het inhaalmoment?", Db.S(verzonden["Inhoud"]));
        }

        [Fact]
        public void Latest_grades_are_listed()
        {
            using var app = new AppOnPhone();
            // Only screen text is checked; grades appear with a decimal comma.
            app.SignIn("leerling").Open("Cijfers").WaitFor("Laatste cijfers").WaitFor("SO hoofdstuk 3").WaitFor("8,5");
        }

        [Fact]
        public void Grade_overview_shows_the_averages_per_period()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Open("Cijfers").WaitFor("Alle cijfers").Tap("Alle cijfers").WaitFor("Periode P1").WaitFor("7,3");
            // Swiping left moves from the P1 page to the P2 page.
            app.Swipe("left").WaitFor("Periode P2").WaitFor("Leesvaardigheid");
        }

        [Fact]
        public void Grades_of_a_subject_and_a_grade_detail()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Open("Cijfers").WaitFor("Alle cijfers").Tap("Alle cijfers").WaitFor("PW H1-2")
                .Tap("Nederlands").WaitFor("Proefwerk hoofdstuk 1 en 2").Tap("Proefwerk hoofdstuk 1 en 2").WaitFor("Weegfactor").WaitFor("3x");
        }

        [Fact]
        public void Absences_are_listed()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Open("Afwezigheid").WaitFor("Huiswerk vergeten").WaitFor("Te laat").WaitFor("gs - SMI - 4v2 (B07)");
        }

        [Fact]
        public void My_details_are_shown_and_the_mobile_number_changed()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Open("Mijn gegevens").WaitFor("Lindelaan 12 A").WaitFor("20231001")
                .Tap("Wijzig").WaitFor("Mobiel nummer").Type("MobielEntry", "0699887766").Tap("Opslaan").WaitFor("0699887766");
            // The change is checked on the stored profile, not only on screen.
            Until(() => Db.S(Db.Persoon(1001)["_profiel"]["Mobiel"]) == "0699887766");
            Assert.Equal("0699887766", Db.S(Db.Persoon(1001)["_profiel"]["Mobiel"]));
        }

        [Fact]
        public void Assignments_list_and_detail()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Open("Opdrachten").WaitFor("Boekverslag Het Gouden Ei").Tap("Boekverslag Het Gouden Ei")
                .WaitFor("Schrijf een boekverslag van minimaal 800 woorden.");
        }

        [Fact]
        public void Study_guide_part_is_shown()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Open("Studiewijzers").WaitFor("Nederlands 4vwo").Tap("Nederlands 4vwo").WaitFor("Week 3-4: Betoog")
                .Tap("Week 3-4: Betoog").WaitFor("Schrijf een betoog van 600 woorden.");
        }

        [Fact]
        public void Learning_material_opens_at_the_publisher()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Open("Leermiddelen").WaitFor("Getal & Ruimte vwo B deel 2").Tap("Getal & Ruimte vwo B deel 2")
                .WaitFor("methode.publisher.example");
        }

        [Fact]
        public void Sources_folder_shows_its_files()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Open("Bronnen").WaitFor("Wiskunde").Tap("Nederlands").WaitFor("Leesdossier.pdf").WaitFor("Literatuurgeschiedenis");
        }

        [Fact]
        public void Dark_theme_is_chosen()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Open("Thema's").WaitFor("Donker").Tap("Donker");
            // Asserted right after the tap with no polling, so the theme must already be applied
            // when Tap returns.
            Assert.Equal(OSAppTheme.Dark, Application.Current.RequestedTheme);
        }

        [Fact]
        public void About_this_app()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Open("Over deze app").WaitFor("Versie").WaitFor("Beveiliging en privacy");
        }

        [Fact]
        public void Pupil_menu_has_the_pupil_items_only()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Tap("menu").WaitFor("Het Voorbeeld College").WaitFor("Studiewijzers").WaitFor("Leermiddelen").WaitFor("Thema's");
            // Screen is the current screen text; an item not in the pupil menu must be absent.
            Assert.DoesNotContain("Ouderavonden", app.Screen);
        }

        [Fact]
        public void Log_out_from_the_menu()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Open("Uitloggen").WaitFor("Wil je Sanne de Vries uitloggen?");
            // Confirms the log-out question; the app must then show the account list with the
            // logged-out state.
            Acr.UserDialogs.UserDialogs.Answer("Uitloggen");
            app.WaitFor("Accounts").WaitFor("uitgelogd");
        }

        [Fact]
        public void A_refused_session_asks_to_sign_in_again_and_then_the_pages_load()
        {
            using var app = new AppOnPhone();
            Idle(app.SignIn("leerling").Open("Bronnen").WaitFor("Wiskunde"));
            var account = Magister.Api.DependencyContainer.Instance.Resolve<Magister.Api.Providers.Interfaces.IUserAccountsProvider>().GetActiveUserAccount();
            account.IAMRefreshToken = "onbekend"; // the server refuses it
            // With the access token expired, the next request needs a refresh, which the server
            // refuses, so the app asks for the password again.
            account.IAMAccessTokenExpiryDate = System.DateTime.UtcNow.AddMinutes(-1);
            // After signing in again the open page must report "Bijgewerkt", and the next page
            // must load with the new session.
            app.Refresh().WaitFor("Wachtwoord").Type("Wachtwoord", "leerling").Tap("Inloggen").WaitFor("Bijgewerkt").Settle();
            app.Open("Opdrachten").WaitFor("Boekverslag Het Gouden Ei");
        }
    }
}
