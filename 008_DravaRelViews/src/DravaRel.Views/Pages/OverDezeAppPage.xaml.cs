/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OverDezeAppPage
    {
        public OverDezeAppPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
