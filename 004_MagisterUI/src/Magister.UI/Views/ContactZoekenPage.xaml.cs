/*
 * Implements a contact search page whose view model comes from ViewModelLocator. The contact-type
 * picker's current item is copied into ViewModel.TypeZoeken at construction, on every index change
 * and whenever the picker loses focus. Each appearance clears the search text, focuses the search
 * bar and attaches the list and picker handlers, which OnDisappearing detaches. Picking a contact
 * in the list hands it to ViewModel.OnContactSelected.
 */
using Magister.Api.Model;
using Magister.Core;
using Magister.Core.ViewModels;
using Magister.UI.Controls;
using Magister.UI.Extension;
using Magister.UI.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactZoekenPage : ContentPageViewBase<ContactZoekenViewModel>
    {
        const string TITLE = "Contact zoeken";

        public ContactZoekenPage()
        {
            ViewModel = ViewModelLocator.ContactZoekenViewModel;

            InitializeComponent();

            // Tapping the dropdown icon focuses the picker, so the icon opens the same choice
            // list.
            var iconTapGestureRecognizer = new TapGestureRecognizer
            {
                Command = new Command(o => { typeContactPicker.Focus(); })
            };

            dropdownIcon.GestureRecognizers.Add(iconTapGestureRecognizer);

            //Title
            lblTitle.Text = TITLE;

            // Index 0 is selected first so Items[SelectedIndex] is valid and TypeZoeken has a
            // value before any user choice.
            typeContactPicker.SelectedIndex = 0;
            var pickerText = typeContactPicker.Items[typeContactPicker.SelectedIndex];
            ViewModel.TypeZoeken = pickerText;

            typeContactPicker.SelectedIndexChanged += (sender, e) =>
            {
                var pickerText1 = typeContactPicker.Items[typeContactPicker.SelectedIndex];
                ViewModel.TypeZoeken = pickerText1;
            };
        }

        protected override void OnAppearing()
        {
            // Clearing here means each return to the page starts from an empty search.
            ViewModel.SearchValue = string.Empty;

            base.OnAppearing();

            searchBar.Focus();

            // Attached here and removed in OnDisappearing so each appearance has one subscription,
            // and a contact is not handled twice after re-showing.
            listView.ItemSelected += ListView_ItemSelected;

            typeContactPicker.Unfocused += IndustryTypePicker1_Unfocused;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            listView.ItemSelected -= ListView_ItemSelected;

            typeContactPicker.Unfocused -= IndustryTypePicker1_Unfocused;
        }

        void IndustryTypePicker1_Unfocused(object sender, FocusEventArgs e)
        {
            var pickerText = typeContactPicker.Items[typeContactPicker.SelectedIndex];
            ViewModel.TypeZoeken = pickerText;
        }

        async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // ItemSelected also fires with null when the selection is cleared, and those events
            // are ignored.
            if (e.SelectedItem != null)
            {
                var contact = (Contact)e.SelectedItem;
                ViewModel.OnContactSelected(contact);
            }
        }
    }
}
