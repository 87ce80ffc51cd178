/*
 * Code-behind for a Xamarin.Forms content page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BestandenPage : ContentPage
    {
        public BestandenPage()
        {
            // Builds the XAML-declared controls, so it must run before any code uses them.
            InitializeComponent();
        }
    }
}
