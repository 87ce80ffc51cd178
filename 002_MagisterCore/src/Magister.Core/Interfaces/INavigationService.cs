/*
 * The navigation contract the app-link handlers use. CurrentPage lets them check what is shown,
 * NavigateBackAsync steps back, and NavigateToPageAsync and CreateOrUpdateFlyoutPageAsync open a
 * Pages value with an untyped parameter. That parameter is a tuple or an int in the handlers.
 * Eight members take a Pages value.
 */
using System.Threading.Tasks;
using Magister.Core.Enums;

namespace Magister.Core.Interfaces
{
	public interface INavigationService
	{
		Pages CurrentPage { get; }

		Task NavigateToPageAsync(Pages page, object parameter = null, bool alwaysNewPage = false);

		Task NavigateToPageAsRootAsync(Pages page, object parameter = null);

		Task NavigateToPageModalAsync(Pages page, object parameter = null);

		Task NavigateBackAsync();

		Task PushPopupPageAsync(Pages page, object parameter = null);

		Task PopPopupAsync();

		Task SetMainPageAsync(Pages page, bool asNavigation = false);

		Task SetMainPageAsync(Pages page, object parameter, bool asNavigation = false);

		Task SetFlyoutPage(Pages page, object parameter = null);

		Task CreateOrUpdateFlyoutPageAsync(Pages page, object parameter = null);

		Task UpdateHoofdMenu();

		Task PopToRootPageAsync();

		void FixInitialPageNotchCompatibility();
	}
}
