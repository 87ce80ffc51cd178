/*
 * Code-behind for a XAML content view compiled at build time; it adds no behaviour beyond loading
 * that markup.
 */
using DravaRel.ViewModels;
using DravaRel.ViewModels.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BiometricSettingsView : ContentView
    {
        public BiometricSettingsView()
        {
            // Builds the controls declared in the paired XAML, so it must run before any named
            // element is used.
            InitializeComponent();
        }
    }
}
