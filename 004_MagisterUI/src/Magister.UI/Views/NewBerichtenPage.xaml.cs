/*
 * Composing a new message: the page takes its view model from the locator and shows each contact
 * the view model reports as a tappable chip in contactenLayout. The chip holds the contact's name
 * and a close icon, and tapping it removes the contact from both the view model and the screen.
 */
using System.Collections.Generic;
using Magister.Core;
using Magister.Core.Helper;
using Magister.Core.ViewModels;
using Magister.UI.Controls;
using Magister.UI.Extension;
using Magister.UI.Views.Base;
using DravaRel.Models;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewBerichtenPage : ContentPageViewBase<NewBerichtViewModel>
    {
        public NewBerichtenPage()
        {
            BackgroundColor = Colors.PrimaryDefault;
            ViewModel = ViewModelLocator.NewBerichtViewModel;
            InitializeComponent();
            // contactenLayout is created by InitializeComponent and used by the handler, so the
            // subscription has to follow that call.
            ViewModel.ContactAdded += HandleContactAdded;
            contactenLayout.Spacing = 1;
        }

        private void HandleContactAdded(object sender, ContactAddedArgs e)
        {
            var contactLabel = new Label();
            var contactLayout = new RoundedBorderStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 4,
                Padding = new Thickness(4),
                Stroke = Colors.Grey50,
                BackgroundColor = Colors.Transparent
            };
            var removeBtn = new CustomIconLabel();
            removeBtn.Text = Icons.Close;
            removeBtn.VerticalOptions = LayoutOptions.CenterAndExpand;
            removeBtn.FontAttributes = FontAttributes.None;
            removeBtn.TextColor = Colors.Grey200;
            // This is 0.7 times the Micro named size, so the close icon stays smaller than the
            // name label's Small size.
            removeBtn.FontSize = Device.GetNamedSize(NamedSize.Micro, removeBtn) *0.7;
            contactLabel.VerticalOptions = LayoutOptions.Center;
            contactLabel.TextColor = Colors.Grey600;
            contactLabel.Text = e.SelectedContact.VolledigeNaam;
            contactLabel.FontSize = Device.GetNamedSize(NamedSize.Small, contactLabel);
            // The wrapper, not the inner layout, is what goes into contactenLayout, so removal
            // must target this same instance.
            var buttonContent = new ContentView();
            buttonContent.Content = contactLayout;
            buttonContent.VerticalOptions = LayoutOptions.Center;
            buttonContent.Padding = new Thickness(0);
            contactLayout.Children.Add(contactLabel);
            contactLayout.Children.Add(removeBtn);
            // The recognizer covers the whole chip, so tapping the name also removes it. The
            // closure captures this contact and this wrapper, so only this chip is affected.
            contactLayout.GestureRecognizers.Add(new TapGestureRecognizer {Command = new Command(o =>
            {
                ViewModel.RemoveContact(e.SelectedContact);
                contactenLayout.Children.Remove(buttonContent);
            })});
            contactenLayout.Children.Add(buttonContent);
        }
    }
}
