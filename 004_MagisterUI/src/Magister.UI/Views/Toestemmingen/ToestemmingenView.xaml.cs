/*
 * Xamarin.Forms page that gets its view model from the shared locator, binds to it, and reloads it
 * when the app resumes.
 */
using System;
using System.Threading.Tasks;
using Magister.Core;
using Magister.Core.ViewModels.Toestemmingen;
using Magister.UI.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views.Toestemmingen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToestemmingenView : BasePage, IMagisterPage
    {
        private readonly ToestemmingenViewModel ViewModel;

        public ToestemmingenView()
        {
            ViewModel     = ViewModelLocator.ToestemmingenViewModel;
            // The binding context is set before the XAML elements are built, so their bindings
            // find the view model right away.
            BindingContext = ViewModel;

            InitializeComponent();
        }

        public async Task RefreshOnResume()
        {
            // Resume reruns the view model's initialization with a null argument.
            await ViewModel.InitializeAsync(null);
        }
    }
}
