/*
 * Pagination carousel page base with the same view model hooks as the other page bases: ViewModel
 * casts BindingContext, OnShow follows the base appearing and OnHide precedes the base
 * disappearing.
 */
using Magister.UI.Controls;
using Xamarin.Forms;
using ViewModel = Magister.Core.ViewModels.Base.ViewModel;

namespace Magister.UI.Views.Base
{
    public class PaginationCarouselPageBase<ViewModelType> : PaginationCarouselPage
        where ViewModelType : ViewModel
    {
        protected ViewModelType ViewModel
        {
            get { return (ViewModelType)BindingContext; }
            set { BindingContext = value; }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (ViewModel != null)
                ViewModel.OnShow();
        }

        protected override void OnDisappearing()
        {
            if (ViewModel != null)
                ViewModel.OnHide();

            base.OnDisappearing();
        }
    }
}
