/*
 * Builds the accounts page and binds it to the locator's shared view model.
 */
using Magister.Core;
using Magister.Core.ViewModels.Accounts;

namespace Magister.UI.Views.Accounts
{
	public partial class AllAccountsPage
	{
		public AllAccountsPage()
		{
			// Set before InitializeComponent, so XAML bindings attach to this source on creation.
			BindingContext = ViewModelLocator.AllAccountsViewModel;
			InitializeComponent();
		}
	}
}
