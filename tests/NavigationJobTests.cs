/*
 * Two UI tests reach study guides through a lesson on the timetable. The first walks from the
 * lesson's guide list down to one part's attachments and into a folder inside them. The second
 * backs out of the lesson and checks that a pull to refresh fills the menu's guide list.
 */
using Xunit;

namespace Magister.Tests
{
    // Pages that existing code navigates to: a lesson's study guides (C3 -> C20), attachments and their folders (C24),
    // and the menu's study guide list after them.
    [Collection("phone")]
    public class NavigationJobTests
    {
        [Fact]
        public void Lesson_study_guide_part_attachments_and_a_folder_of_attachments()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Tap("di").WaitFor("wi - JAN - 4v2 (B03)").Tap("wi - JAN - 4v2 (B03)").WaitFor("Wiskunde B 4vwo")
                .Tap("Studiewijzers").WaitFor("== < Studiewijzers ==").WaitFor("Bijgewerkt op").Settle().Tap("Wiskunde B 4vwo").WaitFor("Hoofdstuk 4: Goniometrie").Settle()
                .Tap("Hoofdstuk 4: Goniometrie").WaitFor("Paragraaf 4.1 t/m 4.4.").Tap("Bijlagen").WaitFor("== < Bijlagen ==")
                .WaitFor("Oefentoetsen").Tap("Oefentoetsen").WaitFor("== < Oefentoetsen ==").WaitFor("Oefentoets 4.1.pdf");
        }

        [Fact]
        public void Study_guides_of_the_menu_after_a_lessons_guides_are_all_fetched_by_a_pull()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Tap("di").WaitFor("wi - JAN - 4v2 (B03)").Tap("wi - JAN - 4v2 (B03)").WaitFor("Wiskunde B 4vwo")
                .Tap("Studiewijzers").WaitFor("== < Studiewijzers ==").WaitFor("Bijgewerkt op").Settle().Tap("<").WaitFor("Lesinformatie").Tap("<");
            // At first the menu list need only show the guide already loaded from the lesson;
            // Refresh must bring in the other guides.
            app.Open("Studiewijzers").WaitFor("Wiskunde B 4vwo").Settle().Refresh().WaitFor("Nederlands 4vwo").WaitFor("Profielwerkstuk");
        }
    }
}
