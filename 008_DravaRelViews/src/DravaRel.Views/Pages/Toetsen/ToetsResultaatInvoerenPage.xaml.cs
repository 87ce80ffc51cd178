/*
 * A Xamarin.Forms page for entering a test result. While shown, it switches the soft-input mode to
 * resize, and it switches back to pan when hidden. It focuses the grade entry when the page
 * appears. It shrinks the photo header as the scroll view's layout changes. A binding context that
 * implements IHasScrollCallback<int> gets a callback that scrolls the kansen view to a given
 * sequence number.
 */
using DravaRel.ViewModels.Interfaces;
using DravaRel.ViewModels.Services;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust;
using SM = System.Math;
using SC = System.Convert;

namespace DravaRel.Views.Pages
{
    public partial class ToetsResultaatInvoerenPage : ContentPage
    {
        readonly IActivityService activityService;
        readonly int kansResultaatWidth;

        public ToetsResultaatInvoerenPage(IActivityService activityService)
        {
            this.activityService = activityService ?? throw new ArgumentNullException(nameof(activityService));
            InitializeComponent();
            MainScrollView.PropertyChanged += UpdateHeader;
            // First throws if the page resources have no KansResultaatWidth key, so it must run
            // after InitializeComponent loads them.
            kansResultaatWidth = SC.ToInt32(this.Resources.First(r => r.Key == "KansResultaatWidth").Value);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            activityService.AdjustSoftInputMode(Resize);
            // Focus is queued on the main thread rather than called directly inside OnAppearing.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (CijferEntry.IsVisible && EntryStackLayout.IsVisible)
                {
                    CijferEntry.Focus();
                }
            });
        }

        protected override void OnDisappearing()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                CijferEntry.Unfocus();
            });
            base.OnDisappearing();
            activityService.AdjustSoftInputMode(Pan);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is IHasScrollCallback<int> p)
            {
                // Hands the view model a delegate, so later requests to scroll are routed to
                // ScrollToKans.
                p.InvokeScrollAction = async (volgnummer) => await ScrollToKans(volgnummer);
            }
        }

        private void UpdateHeader(object sender, PropertyChangedEventArgs e)
        {
            var scroll = MainScrollView;
            var stack = MainStackLayout;
            // Heights are zero before layout. Off iOS, the header only shrinks when the content is
            // taller than the viewport.
            if (scroll.Height > 0 && stack.Height > 0 && (scroll.Height < stack.Height || Device.RuntimePlatform == Device.iOS))
            {
                var photoHeight = LeerlingPhotoHeader.PhotoHeight;
                var newPhotoHeight = photoHeight + scroll.Height - stack.Height;
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // DIRTY FIX!!
                    newPhotoHeight = grid.Height + photoHeight - stack.Height - 258 - header.Height;
                }
                // The height never grows past its current value and never drops below 80. With
                // photo 200, scroll 600 and stack 750, it gives max(min(200, 50), 80) = 80.
                LeerlingPhotoHeader.PhotoHeight = SM.Max(SM.Min(photoHeight, newPhotoHeight), 80);
            }
        }

        private async Task ScrollToKans(int volgnummer)
        {
            var screenWidth = Application.Current.MainPage.Width;
            var itemWith = kansResultaatWidth + 1;
            var centeredItemStart = screenWidth / 2 - itemWith / 2;
            var itemIndexCenter = centeredItemStart / itemWith;
            // With screen 400 and item width 100: start 150, center index 1.5, so item 5 scrolls
            // to 250 and its left edge sits at 150, which centers it.
            var scrollToPosition = (itemWith) * (volgnummer - 1 - itemIndexCenter);
            await kansen.ScrollToAsync(scrollToPosition, 0, false);
        }
    }
}
