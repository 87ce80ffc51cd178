/*
 * Hosts a page whose view model comes from the locator, and offers an awaitable refresh that
 * reloads that view model's data.
 */
using Magister.Core;
using Magister.Core.ViewModels;
using Magister.UI.Views.Base;
using System.Threading.Tasks;

namespace Magister.UI.Views
{
    public partial class CijferPage : ContentPageViewBase<CijferViewModel>, IMagisterPage
	{
		public CijferPage()
		{
			ViewModel = ViewModelLocator.CijferViewModel;
			InitializeComponent();
		}
		public async Task RefreshOnResume()
		{
			await ViewModel.RefreshDataAsync();
		}
	}
}
