/*
 * Code-behind for a Xamarin.Forms content view whose XAML layout is compiled at build time and
 * excluded from coverage.
 */
using System.Diagnostics.CodeAnalysis;
using DravaRel.Utils;
using DravaRel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Views.ToetsenWidgets
{
    [ExcludeFromCodeCoverage, XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewToetsView : ContentView
    {
        public NewToetsView()
        {
            // Builds the XAML-defined children; named elements are null until this call returns.
            InitializeComponent();
        }
    }
}
