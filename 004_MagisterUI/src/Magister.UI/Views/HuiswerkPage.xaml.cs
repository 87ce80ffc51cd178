/*
 * Gets a view model from the locator and, only while the page is visible, passes each toggle of
 * the switch to the view model's completion method.
 */
using System;
using Magister.Core;
using Magister.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HuiswerkPage
    {
        public HuiswerkPage()
        {
            // Set before the XAML loads, so it is already present when the page's elements are
            // built.
            ViewModel = ViewModelLocator.HuiswerkViewModel;
            InitializeComponent();
        }
        async void AfgerondSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            await ViewModel?.HuiswerkAfronden();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            AfgerondSwitch.Toggled += AfgerondSwitch_Toggled;
        }

        protected override void OnDisappearing()
        {
            // Removed here to match the subscription in OnAppearing, so a page that appears again
            // does not run the handler twice per toggle.
            AfgerondSwitch.Toggled -= AfgerondSwitch_Toggled;
            base.OnDisappearing();
        }
    }
}
