/*
 * Shows a keuzewerktijd choice list bound to a view model from the locator, scrolls back to the
 * chosen Keuze on each appearance, and clears its view model, content and binding when popped.
 */
#pragma warning disable
using System.Threading.Tasks;
using DravaRel.Utils.Logging;
using Magister.Core;
using Magister.UI.Controls;
using Magister.UI.Views.Base;
using DravaRel.Utils.Extensions;
using Magister.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views {
	public partial class KeuzewerktijdKeuzePage : ContentPageViewBase<KeuzewerktijdViewModel>, IMagisterPage, ICleanUpPage {
		public KeuzewerktijdKeuzePage() {
			// Set before InitializeComponent so bindings created while loading the XAML already
			// see the view model.
			BindingContext = ViewModelLocator.KeuzewerktijdViewModel;
			InitializeComponent();
		}

		protected override void OnAppearing() {
			base.OnAppearing();

			// With no selected object or no Keuze, nothing scrolls.
			if(ViewModel.SelectedObject?.Keuze != null)
				listView.ScrollTo(ViewModel.SelectedObject.Keuze, ScrollToPosition.Center, true);
		}

		public async Task RefreshOnResume() {
		}

		public void Popped() {
			// Clearing Content and BindingContext afterwards drops the page's references to its
			// view tree and view model.
			ViewModel?.CleanUp();
			Content = null;
			BindingContext = null;
		}
	}
}
