/*
 * Shows the BerichtMappenViewModel from the locator, listening to its property changes only while
 * the page is visible and calling Refresh on its Collection when IsConnected changes.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

using Magister.Core;
using Magister.Core.ViewModels;

using Magister.UI.Controls;
using Magister.UI.Converter;
using Magister.UI.Views.Base;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BerichtMappenPage : ContentPageViewBase<BerichtMappenViewModel>, IMagisterPage
    {
        public BerichtMappenPage()
        {
            // Assigned before InitializeComponent so the view model is already in place when the
            // XAML loads.
            ViewModel = ViewModelLocator.BerichtMappenViewModel;

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Subscribing here and unsubscribing in OnDisappearing keeps one handler per visible
            // period, so repeated appearances don't stack handlers.
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
        }

        public async Task RefreshOnResume()
        {
            await ViewModel.RefreshDataAsync();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A literal name match, so renaming the property stops this refresh without any error.
            if (e.PropertyName == "IsConnected")
            {
                ViewModel.Collection.Refresh();
            }
        }
    }
}
