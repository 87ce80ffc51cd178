/*
 * Xamarin.Forms content view whose layout comes entirely from its build-compiled XAML, with no
 * added code-behind logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DravaRel.Models.Entities.Agenda;
using DravaRel.ViewModels;
using DravaRel.ViewModels.Extensions;

namespace DravaRel.Views.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HuiswerkToetsenView : ContentView
    {
        public HuiswerkToetsenView()
        {
            // Builds the children declared in the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
