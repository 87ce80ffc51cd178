/*
 * Slides a snackbar panel up from below when a non-null SnackbarData is assigned, keeps it shown
 * for that data's Duration, then slides it back down and hides it. A tap cuts the wait short and
 * runs the data's OnTap callback. The tap handler and the property-changed handler share the
 * cancellation source.
 */
using DravaRel.ViewModels.Services;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Snackbar : ContentView
    {
        public static readonly BindableProperty DataProperty =
            BindableProperty.Create("Data", typeof(SnackbarData), typeof(Snackbar), null, BindingMode.TwoWay, null, OnSnackbarDataPropertyChanged);

        public SnackbarData Data
        {
            get => (SnackbarData)GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        /// <summary>
        /// Replaced on each new Data value; a tap cancels only the current one.
        /// </summary>
        private CancellationTokenSource cancellationSource;

        public Snackbar()
        {
            InitializeComponent();

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                // Cancelling ends the display wait so the slide-out starts at once.
                this.cancellationSource?.Cancel();
                this.Data?.OnTap?.Invoke();
            };
            this.snackbarView.GestureRecognizers.Add(tap);
        }

        private static async void OnSnackbarDataPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is Snackbar ctrl)
            {
                if (newValue != null)
                {
                    ctrl.cancellationSource = new CancellationTokenSource();

                    ctrl.IsVisible = true;
                    // Yields briefly so layout can measure Height after becoming visible.
                    await Task.Delay(1);

                    // Falls back to 60 while Height is still unmeasured (zero or negative); a
                    // measured 48 starts the panel 48 units below.
                    double yTranslation = ctrl.Height > 0 ? ctrl.Height : 60;
                    ctrl.TranslationY = yTranslation;
                    await ctrl.TranslateTo(0, 0, 500, Easing.CubicOut);

                    try
                    {
                        // A tap cancels this delay; the caught exception leads straight into the
                        // slide-out.
                        await Task.Delay(ctrl.Data.Duration, ctrl.cancellationSource.Token);
                    }
                    catch (TaskCanceledException)
                    {
                        // Do Nothing
                    }

                    await ctrl.TranslateTo(0, yTranslation, 500, Easing.CubicOut);
                    ctrl.IsVisible = false;
                }
            }
        }
    }
}
