/*
 * Shows a modal page for a new message: the soft keyboard resizes the window while the page is
 * visible and pans again once it is hidden, focus is set once on first appearance, and the
 * recipient entry loses focus when the top contact scrolls away during a search.
 */
using System;
using DravaRel.ViewModels;
using DravaRel.ViewModels.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NewBerichtPage : ModalContentPage
	{
		readonly IActivityService activityService;
		/// <summary>
		/// Cleared after the first focus attempt, so later appearances of the page leave focus
		/// where it is.
		/// </summary>
		bool setInitialFocus = true;
		
		public NewBerichtPage(IActivityService activityService)
		{
			this.activityService = activityService ?? throw new ArgumentNullException(nameof(activityService));
			
			InitializeComponent();

			contactsList.ItemDisappearing += OnItemDisappearing;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			activityService.AdjustSoftInputMode(WindowSoftInputModeAdjust.Resize);
				
			if (setInitialFocus && BindingContext is NewBerichtViewModel vm)
			{
				// Focus goes to the message editor if Inhoud already holds text, otherwise to the
				// recipient entry.
				if (vm.Inhoud.Length > 0)
				{
					Device.BeginInvokeOnMainThread(() => NieuwBerichtEditor.Focus());
				}
				else
				{
					Device.BeginInvokeOnMainThread(() => AanEntry.SetFocus());
				}

				setInitialFocus = false;
			}
		}
			
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			
			activityService.AdjustSoftInputMode(WindowSoftInputModeAdjust.Pan);
		}

		void OnItemDisappearing(object sender, ItemVisibilityEventArgs e)
		{
			var vm = BindingContext as NewBerichtViewModel;
			
			// This acts only when row 0 leaves view during a search that is not busy.
			if (e.ItemIndex == 0 && vm.IsSearching && !vm.IsBusy)
			{
				AanEntry.UnsetFocus();
			}
		}
	}
}
