using System.Linq;
using Magister.StubServer;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace Magister.Tests
{
    // Messages, grades, absences, assignments, study guides, materials, sources, my details, themes, about,
    // the main menu and logging out (jobs C8-C12, C15, C16, C19-C22, C25, C26, C30, B5) as pupil Sanne.
    [Collection("phone")]
    public class PupilJobTests
    {
        static System.Text.Json.Nodes.JsonObject Bericht(string onderwerp) => Phone.All("berichten").First(b => Db.I(b["_pid"]) == 1001 && Db.S(b["Onderwerp"]) == onderwerp);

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
            Until(() => !app.Screen.Contains("(busy)") && !app.Screen.Contains("(loading...)") && !app.Screen.Contains("(disabled)"));
            return app;
        }

        [Fact]
        public void C8_messages_open_on_the_inbox_a_message_is_read_deleted_and_the_folders_shown()
        {
            using var app = new AppOnPhone();
            Idle(app.SignIn("leerling").Open("Berichten").WaitFor("Postvak IN").WaitFor("Excursie Rijksmuseum"))
                .Tap("Inhaalmoment proefwerk").WaitFor("Je kunt het gemiste proefwerk inhalen");
            Until(() => Db.B(Bericht("Inhaalmoment proefwerk")["IsGelezen"]));
            Assert.True(Db.B(Bericht("Inhaalmoment proefwerk")["IsGelezen"]));

            Idle(app.Tap("<").WaitFor("Excursie Rijksmuseum"));
            app.Swipe("Excursie Rijksmuseum").Tap("Verwijderen");
            Until(() => Db.I(Bericht("Excursie Rijksmuseum")["MapId"]) == 3);
            Assert.Equal(3, Db.I(Bericht("Excursie Rijksmuseum")["MapId"]));

            app.Tap("<").WaitFor("Verzonden items").Tap("Verzonden items").WaitFor("Vraag over werkstuk");
        }

        [Fact]
        public void C8c_new_message_is_sent_to_a_teacher()
        {
            using var app = new AppOnPhone();
            Idle(app.SignIn("leerling").Open("Berichten").WaitFor("Leeslijst")).Tap("ActionButton").WaitFor("Nieuw bericht")
                .Type("Aan", "Jans").WaitFor("Mirjam Jansen").Tap("Mirjam Jansen").Type("Onderwerp", "Vraag over het inhaalmoment").Type("NieuwBerichtEditor", "Wanneer is het inhaalmoment?").Tap("Verzend");
            Until(() => Phone.All("berichten").Any(b => Db.S(b["Onderwerp"]) == "Vraag over het inhaalmoment"));
            var verzonden = Bericht("Vraag over het inhaalmoment");
            Assert.Equal(2, Db.I(verzonden["MapId"]));
            Assert.Equal(3002, Db.I(((System.Text.Json.Nodes.JsonArray)verzonden["_aan"])[0]));
            Assert.Contains("Wanneer is het inhaalmoment?", Db.S(verzonden["Inhoud"]));
        }

        [Fact]
        public void C9_latest_grades_are_listed()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Open("Cijfers").WaitFor("Laatste cijfers").WaitFor("SO hoofdstuk 3").WaitFor("8,5");
        }

        [Fact]
        public void C10_grade_overview_shows_the_averages_per_period()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Open("Cijfers").WaitFor("Alle cijfers").Tap("Alle cijfers").WaitFor("Periode P1").WaitFor("7,3");
            app.Swipe("left").WaitFor("Periode P2").WaitFor("Leesvaardigheid");
        }

        [Fact]
        public void C11_grades_of_a_subject_and_a_grade_detail()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Open("Cijfers").WaitFor("Alle cijfers").Tap("Alle cijfers").WaitFor("PW H1-2")
                .Tap("Nederlands").WaitFor("Proefwerk hoofdstuk 1 en 2").Tap("Proefwerk hoofdstuk 1 en 2").WaitFor("Weegfactor").WaitFor("3x");
        }

        [Fact]
        public void C12_absences_are_listed()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Open("Afwezigheid").WaitFor("Huiswerk vergeten").WaitFor("Te laat").WaitFor("gs - SMI - 4v2 (B07)");
        }

        [Fact]
        public void C15_C16_my_details_are_shown_and_the_mobile_number_changed()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Open("Mijn gegevens").WaitFor("Lindelaan 12 A").WaitFor("20231001")
                .Tap("Wijzig").WaitFor("Mobiel nummer").Type("MobielEntry", "0699887766").Tap("Opslaan").WaitFor("0699887766");
            Until(() => Db.S(Db.Persoon(1001)["_profiel"]["Mobiel"]) == "0699887766");
            Assert.Equal("0699887766", Db.S(Db.Persoon(1001)["_profiel"]["Mobiel"]));
        }

        [Fact]
        public void C19_assignments_list_and_detail()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Open("Opdrachten").WaitFor("Boekverslag Het Gouden Ei").Tap("Boekverslag Het Gouden Ei")
                .WaitFor("Schrijf een boekverslag van minimaal 800 woorden.");
        }

        [Fact]
        public void C20_study_guide_part_is_shown()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Open("Studiewijzers").WaitFor("Nederlands 4vwo").Tap("Nederlands 4vwo").WaitFor("Week 3-4: Betoog")
                .Tap("Week 3-4: Betoog").WaitFor("Schrijf een betoog van 600 woorden.");
        }

        [Fact]
        public void C21_learning_material_opens_at_the_publisher()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Open("Leermiddelen").WaitFor("Getal & Ruimte vwo B deel 2").Tap("Getal & Ruimte vwo B deel 2")
                .WaitFor("methode.publisher.example");
        }

        [Fact]
        public void C22_sources_folder_shows_its_files()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Open("Bronnen").WaitFor("Wiskunde").Tap("Nederlands").WaitFor("Leesdossier.pdf").WaitFor("Literatuurgeschiedenis");
        }

        [Fact]
        public void C25_dark_theme_is_chosen()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Open("Thema's").WaitFor("Donker").Tap("Donker");
            Assert.Equal(OSAppTheme.Dark, Application.Current.RequestedTheme);
        }

        [Fact]
        public void C26_about_this_app()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Open("Over deze app").WaitFor("Versie").WaitFor("Beveiliging en privacy");
        }

        [Fact]
        public void C30_pupil_menu_has_the_pupil_items_only()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Tap("menu").WaitFor("Het Voorbeeld College").WaitFor("Studiewijzers").WaitFor("Leermiddelen").WaitFor("Thema's");
            Assert.DoesNotContain("Ouderavonden", app.Screen);
        }

        [Fact]
        public void B5_log_out_from_the_menu()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Open("Uitloggen").WaitFor("Wil je Sanne de Vries uitloggen?");
            Acr.UserDialogs.UserDialogs.Answer("Uitloggen");
            app.WaitFor("Accounts").WaitFor("uitgelogd");
        }
    }
}
