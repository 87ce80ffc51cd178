#pragma warning disable 1591

namespace Magister.UI.Views.Opdrachten {
    using System;
    using Xamarin.Forms;

    public partial class OpdrachtenPage : Magister.UI.Views.Base.ContentPageViewBase<Magister.Core.ViewModels.Opdrachten.OpdrachtenViewModel>, IMagisterPage {
        
        public OpdrachtenPage() {
            this.ViewModel = Magister.Core.ViewModelLocator.OpdrachtenViewModel;
            this.InitializeComponent();
            
        }
        
        public async System.Threading.Tasks.Task RefreshOnResume() {
            await this.ViewModel.RefreshDataAsync();
        }
    }
}
#pragma warning restore 1591
