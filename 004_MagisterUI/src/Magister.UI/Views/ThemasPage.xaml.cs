/*
 * Builds the page from its compiled XAML, then binds it to a view model taken from the locator.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ThemasPage : Base.BasePage
	{
		public ThemasPage()
		{
			InitializeComponent();

			BindingContext = Core.ViewModelLocator.ThemasViewModel;
		}
	}
}
