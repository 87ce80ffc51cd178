/*
 * Page whose XAML bindings read from the view model that ViewModelLocator exposes as
 * AfwezigheidViewModel.
 */
using Magister.Core;
using Magister.UI.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views
{
    public partial class AfwezigheidPage : BasePage
    {
        public AfwezigheidPage()
        {
            // Assigned before InitializeComponent, so bindings created while the XAML loads find
            // this context already set.
            BindingContext = ViewModelLocator.AfwezigheidViewModel;
            InitializeComponent();
        }
    }
}
