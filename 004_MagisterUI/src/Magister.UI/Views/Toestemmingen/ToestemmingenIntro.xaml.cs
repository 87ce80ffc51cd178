/*
 * Wires the intro page to its shared view model, clears its padding each time it appears, and
 * disables hardware back navigation.
 */
using Magister.UI.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views.Toestemmingen
{
	public partial class ToestemmingenIntroPage
    {
		public ToestemmingenIntroPage()
		{
			InitializeComponent();
			BindingContext = Core.ViewModelLocator.ToestemmingenIntroViewModel;
		}

        protected override void OnAppearing()
        {
			Padding = 0f;
            base.OnAppearing();
        }

		protected override bool OnBackButtonPressed()
		{
			// Returning true marks the back press as handled, so Xamarin.Forms does not pop this
			// page.
			return true;
		}
    }
}
