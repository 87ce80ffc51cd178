/*
 * Content page bound to a view model from the locator, with its padding reset to zero each time it
 * appears.
 */
using Magister.Core;
using DravaRel.Views;
using Xamarin.Forms;

namespace Magister.UI.Views.Toestemmingen
{
	public partial class ToestemmingenGeluktPage : ContentPage
	{
        public ToestemmingenGeluktPage()
        {
            InitializeComponent();

            BindingContext = ViewModelLocator.ToestemmingenGeluktViewModel;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Reset on every appearance, so padding set earlier is cleared before the page shows
            // again.
            Padding = 0;
        }
    }
}
