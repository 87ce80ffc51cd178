/*
 * Xamarin.Forms page that takes its view model from the shared locator and then builds its layout
 * from compiled XAML.
 */
using System.Diagnostics.CodeAnalysis;
using Magister.Core;
using Magister.Core.ViewModels;
using Magister.UI.Views.Base;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views
{
    [ExcludeFromCodeCoverage]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KeuzewerktijdInhoudPage : ContentPageViewBase<KeuzewerktijdInhoudViewModel>
    {
        public KeuzewerktijdInhoudPage()
        {
            // The view model is assigned before InitializeComponent builds the XAML-declared
            // controls.
            ViewModel = ViewModelLocator.KeuzewerktijdInhoudViewModel;
            InitializeComponent();
        }
    }
}
