/*
 * Xamarin.Forms page that takes an activity service and, on the hardware back button, calls its
 * MoveToBack instead of letting the page close.
 */
using DravaRel.ViewModels.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BerichtenPage : ContentPage
    {
        private readonly IActivityService activityService;
        public BerichtenPage(IActivityService activityService)
        {
            this.activityService = activityService ?? throw new ArgumentNullException(nameof(activityService));

            InitializeComponent();
        }
        protected override bool OnBackButtonPressed()
        {
            activityService.MoveToBack();
            // Returning true marks the press as handled, so the default back navigation does not
            // run.
            return true;
        }
    }
}
