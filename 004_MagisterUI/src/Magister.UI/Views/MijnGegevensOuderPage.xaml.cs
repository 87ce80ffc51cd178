/*
 * Takes its view model from the shared locator and, through RefreshOnResume, awaits that view
 * model's data reload.
 */
using System;
using System.Threading.Tasks;
using Magister.Core;
using Magister.UI.Converter;
using Magister.Core.ViewModels;
using Xamarin.Forms;

namespace Magister.UI.Views
{
	public partial class MijnGegevensOuderPage : IMagisterPage
	{
		public MijnGegevensOuderPage()
		{
			// Assigned before InitializeComponent, so the view model is already set while the XAML
			// loads.
			ViewModel = ViewModelLocator.OuderGegevensViewModel;

			InitializeComponent();
		}

		public async Task RefreshOnResume()
		{
			await ViewModel.RefreshDataAsync();
		}
	}
}
