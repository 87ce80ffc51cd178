/*
 * Shows a page whose XAML bindings read from the locator's studiewijzers view model.
 */
using Magister.Core;
using Magister.UI.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views
{
	public partial class StudiewijzersPage : BasePage
	{
		public StudiewijzersPage ()
		{
			// Set before InitializeComponent, so XAML elements inherit this context as they are
			// built.
			BindingContext = ViewModelLocator.StudiewijzersViewModel;
			InitializeComponent ();
		}
	}
}
