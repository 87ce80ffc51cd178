/*
 * Builds a compiled XAML page bound to the view model from ViewModelLocator.
 */
using Xamarin.Forms.Xaml;
using Magister.UI.Views.Base;
using Magister.Core;

namespace Magister.UI.Views.Opdrachten
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OpdrachtPage : BasePage
	{
		public OpdrachtPage()
		{
			// Set before InitializeComponent, so XAML bindings see this context when created.
			BindingContext = ViewModelLocator.OpdrachtViewModel;
			InitializeComponent();
		}
	}
}
