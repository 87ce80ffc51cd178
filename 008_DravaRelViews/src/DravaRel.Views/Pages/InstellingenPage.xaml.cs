/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Pages {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstellingenPage : ContentPage {
        public InstellingenPage () {
            // Elements named in the XAML stay null until this runs.
            InitializeComponent ();
        }
    }
}
