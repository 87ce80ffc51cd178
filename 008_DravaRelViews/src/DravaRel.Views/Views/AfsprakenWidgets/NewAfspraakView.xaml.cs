/*
 * A view whose iOS-only tap handler scrolls the parent ScrollView down by 216 when it sits at the
 * top. Its host must call OnAppearing, which focuses OnderwerpEntry once per instance.
 */
using DravaRel.Utils;
using DravaRel.ViewModels;
using DravaRel.ViewModels.Extensions;
using Prism;
using Prism.Events;
using Prism.Logging;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Views.AfsprakenWidgets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewAfspraakView : ContentView
    {
        /// <summary>
        /// Cleared on the first OnAppearing call, so later calls leave focus alone.
        /// </summary>
        private bool setInitialFocus = true;

        public NewAfspraakView()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
            {
                InhoudEditor.Tapped += (e, a) =>
                {
                    var scrollview = Parent as ScrollView;
                    if (scrollview != null)
                    {
                        // Scrolls only from the top, so a user who has already scrolled is not
                        // moved.
                        if (scrollview.ScrollY <= 0)
                        {
                            scrollview.ScrollToAsync(0, 216, true);
                        }
                    }
                };
            }
        }

        public void OnAppearing()
        {
            if (setInitialFocus)
            {
                // Queued on the main thread, so it runs after this call returns rather than inside
                // it.
                Device.BeginInvokeOnMainThread(() => OnderwerpEntry.Focus());
                setInitialFocus = false;
            }
        }
    }
}
