/*
 * Page whose bindings take their data from ViewModelLocator's OverDezeAppViewModel.
 */
using Magister.Core;
using Magister.UI.Views.Base;

namespace Magister.UI.Views
{
    public partial class OverDezeAppPage : BasePage
    {
        public OverDezeAppPage()
        {
            // Set before InitializeComponent so bindings already have their source while the XAML
            // loads.
            this.BindingContext = ViewModelLocator.OverDezeAppViewModel;
            InitializeComponent();
        }
    }
}
