/*
 * Agenda page that takes its view model from ViewModelLocator, because its navigation table entry
 * has no view-model type.
 */
using System.Threading.Tasks;
using Magister.Core;
using Magister.Core.ViewModels;
using Magister.UI.Views.Base;

namespace Magister.UI.Views.Agenda
{
    public partial class AgendaPage : BasePage, IMagisterPage
    {
        private readonly AfsprakenViewModel ViewModel;

        public AgendaPage()
        {
            // BindingContext is set before InitializeComponent, so bindings have their source as
            // soon as the XAML creates them.
            ViewModel = ViewModelLocator.AfsprakenViewModel;
            BindingContext = ViewModel;
            InitializeComponent();
        }

        public async Task RefreshOnResume()
        {
            // Reloads by re-running the view model's InitializeAsync, passing true.
            await ViewModel.InitializeAsync(true);
        }
    }
}
