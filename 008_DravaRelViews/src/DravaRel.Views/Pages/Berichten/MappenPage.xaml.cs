/*
 * Code-behind for a compiled-XAML Xamarin.Forms page whose constructor builds its markup-defined
 * view.
 */
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MappenPage
    {
        public MappenPage()
        {
            InitializeComponent();
        }
    }
}
