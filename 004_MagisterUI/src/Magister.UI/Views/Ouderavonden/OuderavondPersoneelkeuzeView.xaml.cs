/*
 * Code-behind for a compiled XAML page that takes its view model from the shared locator.
 */
using Magister.Core;
using Magister.UI.Controls;
using Magister.UI.Views.Base;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views.Ouderavonden
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OuderavondPersoneelKeuzeView : BasePage
	{
		public OuderavondPersoneelKeuzeView()
		{
			// Assigned before InitializeComponent, so the controls built from the XAML inherit
			// this context as they are created.
			BindingContext = ViewModelLocator.OuderavondPersoneelKeuzeViewModel;

			InitializeComponent();
		}
	}
}
