/*
 * Page that takes its view model from the shared locator and reloads that view model's data when
 * the app resumes.
 */
using System;
using Magister.UI.Views.Base;
using Xamarin.Forms;
using Magister.Core;

using Magister.Core.ViewModels;
using System.Threading.Tasks;

namespace Magister.UI.Views
{
    public partial class CijfersGerelateerdeKolommenPage : ContentPageViewBase<CijferGerelateerdeKolommenViewModel>, IMagisterPage
    {
        public CijfersGerelateerdeKolommenPage()
        {
            // Assigned before InitializeComponent, so the view model already exists while the XAML
            // loads.
            ViewModel = ViewModelLocator.CijferGerelateerdeKolommenViewModel;
            InitializeComponent();
        }

        public async Task RefreshOnResume()
        {
            await ViewModel.RefreshDataAsync();
        }
    }
}
