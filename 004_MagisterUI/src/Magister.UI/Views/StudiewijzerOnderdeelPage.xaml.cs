/*
 * Page whose constructor takes its view model from ViewModelLocator and then builds the XAML
 * layout.
 */
using Magister.Core;
using Magister.Core.ViewModels;
using Magister.UI.Views.Base;

namespace Magister.UI.Views
{
    public partial class StudiewijzerOnderdeelPage :
        ContentPageViewBase<StudiewijzerOnderdeelViewModel>
    {
        public StudiewijzerOnderdeelPage()
        {
            // Set before InitializeComponent, so the view model is already assigned when the
            // markup loads.
            ViewModel = ViewModelLocator.StudiewijzerOnderdeelViewModel;

            InitializeComponent();
        }
    }
}
