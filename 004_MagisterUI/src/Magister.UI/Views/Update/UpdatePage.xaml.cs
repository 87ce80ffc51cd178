/*
 * Popup bound to the shared update view model, fading its content in after opening and out before
 * closing.
 */
using System.Threading.Tasks;
using Magister.Core;
using Magister.UI.Extension;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Magister.UI.Views.Update
{
    public partial class UpdatePage : PopupPage
    {
        public UpdatePage()
        {
            // Set before InitializeComponent so XAML bindings resolve against the view model from
            // the start.
            BindingContext = ViewModelLocator.UpdateViewModel;
            InitializeComponent();
        }

        protected override Task OnAppearingAnimationEndAsync()
        {
            // Animates content opacity to fully visible over 250 milliseconds.
            return Content.FadeTo(1, 250);
        }

        protected override Task OnDisappearingAnimationBeginAsync()
        {
            return Content.FadeTo(0, 250);
        }
    }
}
