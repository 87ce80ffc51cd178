/*
 * Code-behind for a Xamarin.Forms content view whose layout is declared in its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Magister.UI.Controls
{
    public partial class NavigatorView : ContentView
    {
        public NavigatorView()
        {
            // Loads the XAML-declared children; they are not available until this runs.
            InitializeComponent();
        }
    }
}
