/*
 * Carousel page base typed to its view model: ViewModel casts BindingContext, OnShow runs after
 * the base appearing and OnHide before the base disappearing, both skipped while no context is
 * set.
 */
using Xamarin.Forms;
using Magister.Core.ViewModels.Base;

namespace Magister.UI.Views.Base
{
    public class CarouselPageBase<ViewModelType> : CarouselPage
        where ViewModelType : ViewModel
    {
        protected ViewModelType ViewModel
        {
            get { return (ViewModelType) BindingContext; }
            set { BindingContext = value; }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if(ViewModel != null)
                ViewModel.OnShow();
        }

        protected override void OnDisappearing()
        {
            if(ViewModel != null)
                ViewModel.OnHide();

            base.OnDisappearing();
        }
    }
}
