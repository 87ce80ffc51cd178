using Pelmefen.Core;
using DravaRel.Views;
using Xamarin.Forms;

namespace Pelmefen.UI.Views.Toestemmingen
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

            Padding = 0;
        }
    }
}
