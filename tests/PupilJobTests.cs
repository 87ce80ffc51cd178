using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using Xunit.Abstractions;

namespace Magister.Tests
{
    [Collection("phone")]
    public class PupilJobTests
    {
        private readonly ITestOutputHelper output;
        public PupilJobTests(ITestOutputHelper output) => this.output = output;

        [Fact]
        public void Debug_leermiddelen()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Open("Studiewijzers").WaitFor("Nederlands 4vwo");
            Assert.Null(ScreenText.Select(Application.Current, "Nederlands 4vwo")); app.WaitFor("Betoog");
            var p = (Magister.Api.Providers.Interfaces.IStudiewijzersProvider)Magister.Api.DependencyContainer.Instance.Resolve(typeof(Magister.Api.Providers.Interfaces.IStudiewijzersProvider));
            foreach (var src in new[] { Magister.Api.Enum.Source.Internal, Magister.Api.Enum.Source.Online, Magister.Api.Enum.Source.Internal })
            try { var t = p.GetStudiewijzerOnderdeelAsync(1001, 9001, 9102, src); while (!t.IsCompleted) { Device.PumpMainThread(); System.Threading.Thread.Sleep(20); } output.WriteLine("r=" + t.Result + " d=" + t.Result?.StudiewijzerOnderdeelDetail); }
            catch (System.Exception e) { output.WriteLine(e.ToString()); }
        }

        [Fact]
        public void Debug_afwezigheid()
        {
            using var app = new AppOnPhone();
            app.SignIn("leerling").Open("Afwezigheid").WaitFor("Melden");
            System.Threading.Thread.Sleep(2000);
            app.WaitFor("Melden");
            var page = ScreenText.CurrentPage(Application.Current);
            var list = page.FindByName<ListView>("listView");
            output.WriteLine("items: " + list.ItemsSource?.Cast<object>().Count() + " visible " + list.IsVisible + " rows " + list.RealizedRows.Count);
            foreach (var g in list.ItemsSource.Cast<object>()) output.WriteLine(g.GetType() + " " + (g as System.Collections.IEnumerable)?.Cast<object>().Count());
            output.WriteLine(app.Screen);
        }
    }
}
