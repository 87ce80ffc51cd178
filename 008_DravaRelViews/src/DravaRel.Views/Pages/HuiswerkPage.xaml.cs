/*
 * Modal page that asks the activity service for resize-on-keyboard input mode while it is shown,
 * and sets pan mode again when it is hidden.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using DravaRel.ViewModels.Services;
using DravaRel.Views.Controls;

namespace DravaRel.Views.Pages
{
    public partial class HuiswerkPage : ModalContentPage
    {
        private readonly IActivityService activityService;

        public HuiswerkPage(IActivityService activityService)
        {
            // The null check runs before InitializeComponent, so a missing service fails at
            // construction rather than when the page first appears.
            this.activityService = activityService ?? throw new ArgumentNullException(nameof(activityService));
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            activityService.AdjustSoftInputMode(WindowSoftInputModeAdjust.Resize);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pan is set on every disappearance, whatever mode was active before.
            activityService.AdjustSoftInputMode(WindowSoftInputModeAdjust.Pan);
        }
    }
}
