/*
 * Shows ViewModelLocator's ToestemmingViewModel; each time the page appears, calls SyncVragen, but
 * only while that view model is read-only.
 */
using Magister.Core;
using Magister.Core.ViewModels.Toestemmingen;
using Xamarin.Forms;

namespace Magister.UI.Views.Toestemmingen
{
	public partial class ToestemmingPage : ContentPage
	{
		public ToestemmingPage()
		{
			BindingContext = ViewModelLocator.ToestemmingViewModel;
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Skips the sync if BindingContext is null or has been replaced by another type.
			if (BindingContext is ToestemmingViewModel viewModel && viewModel.IsReadOnly)
			{
				viewModel.SyncVragen();
			}
		}
	}
}
