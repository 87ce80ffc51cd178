/*
 * Code-behind for a Xamarin.Forms Grid whose children are declared in XAML, compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views.Ouderavonden
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class OuderavondDagdeelKeuzeGrid : Grid
    {
        public OuderavondDagdeelKeuzeGrid ()
        {
            // Builds the XAML-declared children; without this call the grid stays empty.
            InitializeComponent ();
        }
    }
}
