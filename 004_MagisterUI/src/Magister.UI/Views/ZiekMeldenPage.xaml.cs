/*
 * Builds a page that gets its view model from a shared locator and binds to it before loading its
 * XAML layout.
 */
using Magister.UI.Controls;
using Magister.UI.Converter;
using Magister.UI.Extension;
using DravaRel.Views.Controls;
using Magister.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views
{
    public partial class ZiekMeldenPage : Base.BasePage
    {
        public ZiekMeldenPage()
        {
            var vm = Magister.Core.ViewModelLocator.ZiekMeldenViewModel;
            // Set before InitializeComponent, so bindings declared in the XAML attach to this view
            // model as they are created.
            BindingContext = vm;
            InitializeComponent();
        }
    }
}
