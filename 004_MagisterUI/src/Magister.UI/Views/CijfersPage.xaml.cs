/*
 * Builds the Cijfers page around a view model from a shared locator and, on resume, awaits that
 * view model's data refresh.
 */
using System.Threading.Tasks;
using Magister.Core;
using Magister.Core.ViewModels;
using Magister.UI.Views.Base;

namespace Magister.UI.Views
{
	public partial class CijfersPage : ContentPageViewBase<CijfersViewModel>, IMagisterPage
	{
		public CijfersPage()
		{
			Title = "Cijfers";
			// Assigned before InitializeComponent, so the view model is already set when the
			// page's markup loads.
			ViewModel = ViewModelLocator.CijfersViewModel;
			InitializeComponent();
		}

		public async Task RefreshOnResume()
		{
			await ViewModel.RefreshDataAsync();
		}
	}
}
