/*
 * Hosts OuderGegevensEditViewModel in a compiled Xamarin.Forms page, taking it from
 * ViewModelLocator when constructed and reloading its data through RefreshOnResume.
 */
using System;
using System.Threading.Tasks;
using Magister.Core;
using Magister.Core.ViewModels;
using Magister.UI.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OuderGegevensEditPage : ContentPageViewBase<OuderGegevensEditViewModel>, IMagisterPage, ICleanUpPage
	{
		public OuderGegevensEditPage()
		{
			// The view model is assigned before InitializeComponent, so it is already set while
			// the XAML loads.
			ViewModel = ViewModelLocator.OuderGegevensEditViewModel;
			InitializeComponent();
		}

		public void Popped()
		{
		}

		public async Task RefreshOnResume()
		{
			await ViewModel.RefreshDataAsync();
		}
	}
}
