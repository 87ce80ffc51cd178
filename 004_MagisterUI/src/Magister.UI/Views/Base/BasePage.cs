/*
 * Page base driven through BaseViewModel: appearing and disappearing go to the view model, and
 * when a navigation stack pops the page, Popped cleans the view model up and then drops content,
 * toolbar items and binding context.
 */
using Xamarin.Forms;
using Magister.Core.ViewModels.Base;

namespace Magister.UI.Views.Base
{
    public class BasePage : ContentPage, ICleanUpPage
    {
        public void Popped()
        {
            // Because the last step clears BindingContext, this check makes a second Popped call
            // do nothing.
            if (BindingContext != null)
            {
                (BindingContext as BaseViewModel).CleanUp();
                RemoveContent();
                ClearToolBarItems();
                RemoveBindingContext();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (BindingContext != null)
                (BindingContext as BaseViewModel).OnAppearing();
        }

        protected override void OnDisappearing()
        {
            if (BindingContext != null)
                (BindingContext as BaseViewModel).OnDisappearing();
            base.OnDisappearing();
        }

        private void ClearToolBarItems()
        {
            if (ToolbarItems != null) ToolbarItems.Clear();
        }

        private void RemoveBindingContext()
        {
            BindingContext = null;
        }

        private void RemoveContent()
        {
            Content = null;
        }
    }
}
