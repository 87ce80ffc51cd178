/*
 * Sets its view model from ViewModelLocator, so NavigationService.CreatePage leaves that
 * BindingContext in place instead of resolving another.
 */
using Magister.Core;
using Magister.Core.ViewModels;

namespace Magister.UI.Views
{
    public partial class EditAfspraakPage : Base.ContentPageViewBase<EditAfspraakViewModel>
    {
        public EditAfspraakPage()
        {
            BindingContext = ViewModelLocator.EditAfspraakViewModel;
            InitializeComponent();
        }
    }
}
