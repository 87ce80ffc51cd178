using Pelmefen.Core;
using Pelmefen.UI.Controls;
using Pelmefen.UI.Views.Base;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Pelmefen.UI.Views.Ouderavonden
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OuderavondPersoneelKeuzeView : BasePage
	{
		public OuderavondPersoneelKeuzeView()
		{
			BindingContext = ViewModelLocator.OuderavondPersoneelKeuzeViewModel;

			InitializeComponent();
		}
	}
}
