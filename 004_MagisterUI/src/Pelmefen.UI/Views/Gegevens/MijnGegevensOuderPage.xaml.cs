using System;
using System.Threading.Tasks;
using Pelmefen.Core;
using Pelmefen.UI.Converter;
using Pelmefen.Core.ViewModels;
using Xamarin.Forms;

namespace Pelmefen.UI.Views
{
	public partial class MijnGegevensOuderPage : IPelmefenPage
	{
		public MijnGegevensOuderPage()
		{
			ViewModel = ViewModelLocator.OuderGegevensViewModel;

			InitializeComponent();
		}

		public async Task RefreshOnResume()
		{
			await ViewModel.RefreshDataAsync();
		}
	}
}
