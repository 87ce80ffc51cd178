/*
 * Page that binds to a view model taken from the locator and re-runs that view model's
 * initialization, with a null argument, when refreshed on resume.
 */
using System;
using System.Threading.Tasks;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Magister.Core.ViewModels.Gegevens;
using Magister.UI.Views.Base;
using Magister.Core;

using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace Magister.UI.Views
{
	public partial class MijnKindGegevensOuderPage : BasePage, IMagisterPage
	{
		private KindGegevensOuderViewModel ViewModel = ViewModelLocator.KindGegevensOuderViewModel;

		public MijnKindGegevensOuderPage ()
		{
			// The context is set before the XAML loads, so its bindings resolve against the view
			// model from the start.
			BindingContext = ViewModel;
			InitializeComponent ();
		}

		public async Task RefreshOnResume () {
			await ViewModel.InitializeAsync (null);
		}
	}
}
