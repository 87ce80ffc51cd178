/*
 * Code-behind for a compiled XAML page whose constructor sets a shared view model as the binding
 * context and then builds the page's controls.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Magister.Core;
using Magister.Core.ViewModels.Accounts;
using Magister.UI.Controls;
using Magister.UI.Converter;
using Magister.UI.TemplateSelectors;
using DravaRel.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views.Accounts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KinderenAccountPage
    {
        public KinderenAccountPage()
        {
            // Set before InitializeComponent, so bindings created while the XAML loads already
            // find this view model in place.
            BindingContext = ViewModelLocator.KinderenAccountViewModelV2;
            InitializeComponent();
        }
    }
}
