/*
 * Code-behind for a Xamarin.Forms content view whose XAML layout is compiled at build time.
 */
using Magister.UI.Controls;
using Magister.UI.Converter;
using Magister.UI.Extension;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views.Toestemmingen
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToestemmingView : ContentView
    {
        public ToestemmingView()
        {
            // Builds the XAML-declared elements; named XAML fields stay null before this call.
            InitializeComponent();
        }
    }
}
