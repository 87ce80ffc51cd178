/*
 * Uses the view model from the locator as the page's binding context and, while the page is
 * visible, copies its busy flag onto the page and refreshes its collection when connectivity
 * changes. Resuming reloads the data, and popping the page cleans up the view model.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Magister.Core;
using Magister.Core.ViewModels;
using Magister.Core.ViewModels.Base;
using Magister.UI.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MededelingenPage : ContentPageViewBase<MededelingenViewModel>, IMagisterPage, ICleanUpPage
	{
		public MededelingenPage()
		{
			ViewModel = ViewModelLocator.MededelingenViewModel;
			BindingContext = ViewModel;
			
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			// Paired with the removal in OnDisappearing, so repeated appearances never stack
			// handlers and a hidden page ignores changes.
			ViewModel.PropertyChanged += ViewModel_PropertyChanged;

			base.OnAppearing();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
		}

		public async Task RefreshOnResume()
		{
			await ViewModel.RefreshDataAsync();
		}

		private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Property names are matched as literal strings, so renaming these view model
			// properties silently stops these updates.
			if(e.PropertyName == "IsBusy")
			{
				IsBusy = ViewModel.IsBusy;
			}
			if(e.PropertyName == "IsConnected")
			{
				ViewModel.Collection.Refresh();
			}
		}

		public void Popped()
		{
			if (ViewModel != null)
			{
				ViewModel.CleanUp();
			}
		}
	}
}
