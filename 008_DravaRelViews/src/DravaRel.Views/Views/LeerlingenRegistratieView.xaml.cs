/*
 * Xamarin.Forms content view whose layout comes from XAML markup compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeerlingenRegistratieView : ContentView
    {
        public LeerlingenRegistratieView()
        {
            // Builds the XAML-defined children; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
