/*
 * Runs the pupil app on the phone from launch through sign-in to the main menu, which shows her
 * name and the menu's items.
 */
using Xunit;

namespace Magister.Tests
{
    [Collection("phone")]
    public class StartJobTests
    {
        [Fact]
        public void Pupil_starts_on_the_welcome_page_signs_in_and_reaches_the_main_menu()
        {
            using var app = new AppOnPhone();
            Assert.IsType<Magister.UI.App>(Xamarin.Forms.Application.Current);
            app.SignIn("leerling").Tap("menu").WaitFor("Sanne de Vries").WaitFor("Cijfers").WaitFor("Uitloggen");
        }
    }
}
