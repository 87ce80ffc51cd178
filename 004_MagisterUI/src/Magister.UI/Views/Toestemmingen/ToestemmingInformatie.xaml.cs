/*
 * Page that takes its view model from a shared locator, then loads its XAML layout.
 */
using Magister.UI.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views.Toestemmingen
{
    public partial class ToestemmingInformatie : BasePage
    {
        public ToestemmingInformatie()
        {
            // Set before loading so XAML bindings find their source at once.
            BindingContext = Magister.Core.ViewModelLocator.ToestemmingenInformatieViewModel;
            InitializeComponent();
        }
    }
}
