/*
 * Modal page that hosts NewAfspraakView and controls Android keyboard behaviour around it: on
 * appearing it sets the soft input mode to Resize and then calls the view's OnAppearing, and on
 * disappearing it sets the mode to Pan.
 */
namespace DravaRel.Views.Pages
{
    using System;
    using DravaRel.Views.Localization;
    using DravaRel.ViewModels.Extensions;
    using DravaRel.Views.Controls;
    using DravaRel.Views.Templates;
    using DravaRel.ViewModels.Services;
    using System.Diagnostics.CodeAnalysis;
    using Xamarin.Forms;
    using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewAfspraakPage : ModalContentPage
    {
        readonly IActivityService activityService;

        public NewAfspraakPage(IActivityService activityService)
        {
            // The null check runs before InitializeComponent, so a missing service fails at
            // construction rather than on the first appearance.
            this.activityService = activityService ?? throw new ArgumentNullException(nameof(activityService));

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Resize shrinks the window when the keyboard opens while this page is shown.
            activityService.AdjustSoftInputMode(WindowSoftInputModeAdjust.Resize);
            NewAfspraakView.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            activityService.AdjustSoftInputMode(WindowSoftInputModeAdjust.Pan);
        }
    }
}
