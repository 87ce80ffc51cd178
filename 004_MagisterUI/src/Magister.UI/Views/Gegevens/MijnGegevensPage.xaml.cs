/*
 * Shows the shared KindGegevensViewModel from ViewModelLocator as its binding context, and
 * reinitializes that same view model when RefreshOnResume is called.
 */
using System.Threading.Tasks;
using Magister.Core;
using Magister.Core.ViewModels.Gegevens;
using Magister.UI.Views.Base;

namespace Magister.UI.Views
{
    public partial class MijnGegevensPage : BasePage, IMagisterPage
    {
        private readonly KindGegevensViewModel ViewModel;

        public MijnGegevensPage()
        {
            ViewModel = ViewModelLocator.KindGegevensViewModel;
            BindingContext = ViewModel;

            InitializeComponent();
        }

        public async Task RefreshOnResume()
        {
            // Reruns the view model's initialization with a null argument, reusing the instance
            // bound in the constructor.
            await ViewModel.InitializeAsync(null);
        }
    }
}
