/*
 * Focuses the search bar when the page appears with an empty result list, and removes that focus
 * when a list item scrolls out of view while the view model is not busy.
 */
using System.Linq;
using DravaRel.ViewModels;
using DravaRel.Models.Entities.Personen;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Pages
{
    public partial class SearchPage : ContentPage
    {
        public SearchPage()
        {
            InitializeComponent();
            listview.ItemDisappearing += Listview_ItemDisappearing;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Focus only when a result list is bound but holds no entries.
            if (listview?.ItemsSource != null && !(listview.ItemsSource as System.Collections.Generic.ICollection<Persoon>).Any())
            {
                searchbar.Focus();
            }
        }

        void Listview_ItemDisappearing(object sender, ItemVisibilityEventArgs e)
        {
            // Skipped while the view model reports busy.
            if (!(BindingContext as SearchViewModel).IsBusy)
            {
                searchbar.Unfocus();
            }
        }
    }
}
