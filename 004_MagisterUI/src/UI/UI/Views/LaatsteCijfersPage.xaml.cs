using Pelmefen.Core;
using DravaRel.Views.Controls;
using Pelmefen.Core.ViewModels;
using Pelmefen.UI.Controls;
using Pelmefen.UI.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelmefen.UI.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LaatsteCijfersPage : BasePage
	{
		public LaatsteCijfersPage()
		{
		    Title = "Laatste cijfers";
		    var viewModel = ViewModelLocator.LaatsteCijfersViewModel;
		    BindingContext = viewModel;
			InitializeComponent ();
		}
	}
}
