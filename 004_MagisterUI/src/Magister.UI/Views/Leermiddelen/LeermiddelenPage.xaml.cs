/*
 * Page bound to the shared Leermiddelen view model, taken from the locator and reloaded through
 * RefreshOnResume.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;
using Magister.UI.Extension;
using DravaRel.Models;
using Magister.Core;
using Magister.Core.ViewModels;
using Magister.Core.ViewModels.Leermiddelen;

namespace Magister.UI.Views
{
	public partial class LeermiddelenPage : IMagisterPage
	{
		LeermiddelenViewModel viewModel;

		public LeermiddelenPage()
		{
			viewModel = ViewModelLocator.LeermiddelenViewModel;
			// Set before InitializeComponent, so the XAML's elements inherit this context as they
			// are created.
			BindingContext = viewModel;

			InitializeComponent();
		}

		public async Task RefreshOnResume()
		{
			// Re-runs initialization with no parameter.
			await viewModel.InitializeAsync(null);
		}
	}
}
