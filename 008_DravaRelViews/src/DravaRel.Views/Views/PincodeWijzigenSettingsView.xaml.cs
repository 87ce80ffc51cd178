/*
 * Code-behind for a Xamarin.Forms content view whose constructor builds its XAML-declared layout.
 */
using Xamarin.Forms;

namespace DravaRel.Views.Views {
    public partial class PincodeWijzigenSettingsView : ContentView {
        public PincodeWijzigenSettingsView
            () {
            InitializeComponent ();
        }
    }
}
