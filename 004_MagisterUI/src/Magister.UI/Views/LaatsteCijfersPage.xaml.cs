/*
 * Builds the "Laatste cijfers" page and binds it to the view model obtained from ViewModelLocator.
 */
using Magister.Core;
using DravaRel.Views.Controls;
using Magister.Core.ViewModels;
using Magister.UI.Controls;
using Magister.UI.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LaatsteCijfersPage : BasePage
	{
		public LaatsteCijfersPage()
		{
		    Title = "Laatste cijfers";
		    var viewModel = ViewModelLocator.LaatsteCijfersViewModel;
		    // The binding context is set before InitializeComponent, so the XAML-defined controls
		    // get this view model as their context when they are created.
		    BindingContext = viewModel;
			InitializeComponent ();
		}
	}
}
