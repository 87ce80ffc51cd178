using Magister.Core;
using Magister.Core.ViewModels;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MijnGegevensEditPage : Views.Base.ContentPageViewBase<LeerlingGegevensEditViewModel>, IMagisterPage, Views.Base.ICleanUpPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MijnGegevensEditPage"/> class.
        /// </summary>
        public MijnGegevensEditPage()
        {
            // Set before InitializeComponent so the bindings declared in the XAML resolve against
            // this view model as soon as they are created.
            BindingContext = ViewModelLocator.LeerlingGegevensEditViewModel;
            InitializeComponent();
        }

        /// <summary>
        /// Called when a PopPageAsync is executed when on this view
        /// </summary>
        public void Popped()
        {
        }

        /// <summary>
        /// Get's called when the application is resumed from sleep
        /// </summary>
        public async Task RefreshOnResume()
        {
            // Awaited so the caller's task completes only after the data has been reloaded.
            await ViewModel.RefreshDataAsync();
        }
    }
}
