/*
 * Xamarin.Forms page whose content comes entirely from its paired XAML.
 */
using DravaRel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PersoonContactgegevensPage : ContentPage
    {
        public PersoonContactgegevensPage()
        {
            // Builds the controls declared in XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
