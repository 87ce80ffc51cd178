/*
 * Shows a Xamarin.Forms page backed by the locator's BronnenViewModel and reloads its data when
 * RefreshOnResume is awaited.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Magister.Core.ViewModels;
using Magister.UI.Views.Base;
using DravaRel.Views;
using DravaRel.Views.Controls;

namespace Magister.UI.Views
{
	public partial class BronnenPage : ContentPageViewBase<BronnenViewModel>, IMagisterPage
	{
		public BronnenPage()
		{
			// Set before InitializeComponent, so the view model already exists while the XAML
			// loads.
			ViewModel = Core.ViewModelLocator.BronnenViewModel;
			InitializeComponent();
		}

		public async System.Threading.Tasks.Task RefreshOnResume()
		{
			await ViewModel.RefreshDataAsync();
		}
	}
}
