/*
 * Hides the navigation bar once, when the first pincode view model reached through this page's
 * binding context turns out to be modal.
 */
using System;
using System.Reactive.Linq;
using DravaRel.ViewModels;
using DynamicData.Binding;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PincodeWrapperPage : ModalContentPage
	{
		public PincodeWrapperPage ()
		{
			InitializeComponent ();

			// Only the first PincodeWrapperViewModel context is used; Switch then follows its
			// PincodeViewModel property, and the second Take(1) stops after the first non-null
			// value.
			this.WhenValueChanged(vm => vm.BindingContext)
				.Select(context => context as PincodeWrapperViewModel)
				.Where(context => context != null)
				.Take(1)
				.Select(pinVm => pinVm.WhenValueChanged(vm => vm.PincodeViewModel))
				.Switch()
				.Where(pinViewModel => pinViewModel != null) // set by Initialize, after the page got its view model
				.Take(1)
				.Subscribe(pinViewModel =>
				{
					// A non-modal view model leaves the bar unchanged.
					if (pinViewModel.IsModal)
					{
						NavigationPage.SetHasNavigationBar(this, false);
					}
				});
		}
	}
}
