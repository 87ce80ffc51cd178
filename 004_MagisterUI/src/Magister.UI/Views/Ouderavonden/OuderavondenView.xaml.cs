/*
 * Page that binds its XAML to a view model taken from ViewModelLocator, hides the swipe hint once
 * the carousel leaves its first position, and reloads the view model via InitializeAsync when the
 * app resumes.
 */
using System.Threading.Tasks;
using Magister.Core;
using Magister.Core.ViewModels.Ouderavonden;
using Magister.UI.Views.Base;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views.Ouderavonden
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OuderavondenView : BasePage, IMagisterPage
    {
        readonly OuderavondenViewModel ViewModel;

        public OuderavondenView()
        {
            ViewModel = ViewModelLocator.OuderavondenViewModel;

            // BindingContext is set before InitializeComponent, so bindings built from XAML see
            // the view model immediately.
            BindingContext = ViewModel;

            InitializeComponent();
        }

        void Handle_PositionSelected(object sender, CarouselView.FormsPlugin.Abstractions.PositionSelectedEventArgs e)
        {
            // A position above 0 means the user has swiped past the first item.
            if (e.NewValue > 0 && ViewModel.HintSwipeVisible)
            {
                ViewModel.Uitnodigingen.ShowMultiOuderavondenHint = false;
            }
        }

        public async Task RefreshOnResume()
        {
            // Passes null as the initialization argument.
            await ViewModel.InitializeAsync(null);
        }
    }
}
