using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Magister.Tests
{
    // The teacher app as the host starts it (--app docent): DravaRel.Droid.MainActivity on the phone of AppOnPhone, its
    // caches opened in this phone's data folder (a fresh phone unless `data` is an earlier one's).
    public sealed class TeacherOnPhone : AppOnPhone
    {
        public const string Pincode = "24680";

        public TeacherOnPhone(string data = null)
            : base(() => { Akavache.BlobCache.Shutdown(); return new DravaRel.Droid.MainActivity(); }, null, data) { }

        // Signs in as `user` (password = user name) on the sign-in page the app opens in the browser.
        public TeacherOnPhone SignInInBrowser(string user)
        {
            WaitFor("Wachtwoord").Type("Gebruikersnaam", user).Type("Wachtwoord", user).Tap("Inloggen");
            return this;
        }

        // Taps the pincode's digits on the pin pad.
        public TeacherOnPhone TypePincode(string pincode = Pincode)
        {
            WaitFor("[0]");
            foreach (var digit in pincode) Tap(digit.ToString());
            return this;
        }

        // A teacher on a fresh phone: signed in as docent, his new pincode chosen and confirmed, on the Start tab.
        public TeacherOnPhone SignedIn()
        {
            SignInInBrowser("docent").WaitFor("Nieuwe pincode");
            TypePincode().WaitFor("Pincode bevestigen");
            TypePincode().WaitFor("Tabs: [*Start*]");
            return this;
        }

        // The app's process ends: its view models stop (their timers, a sign-in still waiting for the browser).
        public override void Dispose()
        {
            var main = Application.Current.MainPage;
            var pages = main == null ? new List<Page>() : new[] { main }.Concat(main.Navigation.ModalStack).SelectMany(All).ToList();
            foreach (var viewModel in pages.Select(p => p.BindingContext).OfType<Prism.Navigation.IDestructible>().Distinct()) viewModel.Destroy();
            DravaRel.Utils.Auth.ExternalAuthenticationBrowser.Cancel();
            base.Dispose();
        }

        private static IEnumerable<Page> All(Page page) => new[] { page }.Concat(
            (page is NavigationPage navigation ? navigation.Navigation.NavigationStack : page is MultiPage<Page> tabs ? tabs.Children : (IEnumerable<Page>)new Page[0]).SelectMany(All));
    }
}
