/*
 * Tabbed main page whose tabs each wrap a NavigationPage. It shows or hides the Berichten tab as
 * ShowBerichtenTab changes. On a tab switch it re-initializes the view model of the newly shown
 * inner page and tells the previously shown one it was left. It gives its view model a callback
 * for switching tabs, and on the back button it sends the app to the background when the current
 * tab is at its root.
 */
using DynamicData.Binding;
using DravaRel.ViewModels;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Interfaces;
using DravaRel.ViewModels.Services;
using DravaRel.Views.Controls;
using Prism.Navigation;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Pages
{
    public partial class MainPage : MainPageWithBindableProperties
    {
        private readonly IActivityService activityService;
        private Page previousPage = null;

        public MainPage(IActivityService activityService)
        {
            this.activityService = activityService ?? throw new ArgumentNullException(nameof(activityService));
            InitializeComponent();

            // The true argument also emits the current value on subscribing, so the tab's
            // visibility is applied right away.
            this.WhenValueChanged(t => t.ShowBerichtenTab, true)
                .Subscribe(isVisible => ToggleVisibility(BerichtenTab, isVisible));
        }

        protected override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();

            this.Title = CurrentPage?.Title ?? string.Empty;

            // If the content is loaded and the CurrentPage is a IInitialize, call the Initialize method with refresh false
            if (((CurrentPage as NavigationPage).CurrentPage?.BindingContext is IInitialize initPage) && previousPage != null)
            {
                // previousPage is null only on the first page change, so the initially selected
                // tab is not re-initialized here.
                initPage.Initialize(new NavigationParameters { { "refresh", false } });
            }

            // If the previous page is a INavigatedAware, call the OnNavigatedFrom method
            if (previousPage?.BindingContext is INavigatedAware navPage)
            {
                navPage.OnNavigatedFrom(new NavigationParameters());
            }

            // Stores the inner page rather than the NavigationPage, so the next switch reaches
            // that page's view model.
            previousPage = (CurrentPage as NavigationPage).CurrentPage;
        }

        protected override void OnBindingContextChanged()
        {
            // If current view is a ITabPageSetSelectedTabCallback, set the SetSelectedTab action
            if (this.BindingContext is ITabPageSetSelectedTabCallback vm)
            {
                // For example, InvokeSetSelectedTab(1) selects Children[1] and returns that tab to
                // its root page.
                vm.InvokeSetSelectedTab = SetSelectedTabIndex;
            }

            base.OnBindingContextChanged();
        }

        /// <summary>
        /// A null result falls back to the default handling, so pushed or modal pages are popped as
        /// usual.
        /// </summary>
        protected override bool OnBackButtonPressed() => TryMoveToBack() ?? base.OnBackButtonPressed();

        private bool? TryMoveToBack()
        {
            // True only when the tab shows its root page and no modal is open.
            bool isInMainScreen = CurrentPage.Navigation.NavigationStack.Count == 1
                && CurrentPage.Navigation.ModalStack.Count == 0;

            if (isInMainScreen)
            {
                activityService.MoveToBack();
                return true;
            }

            return null;
        }

        private void SetSelectedTabIndex(int index)
        {
            CurrentPage = Children[index];
            CurrentPage.Navigation.PopToRootAsync();
        }
    }
}
