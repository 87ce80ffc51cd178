/*
 * A PIN entry pad: digit buttons append to the two-way bound Pincode, backspace trims it, and each
 * change redraws five dot labels and the back button. The error and valid flags come in one-way
 * from the binding source. When either flag changes, the dots are recolored, then a shake with
 * vibration (error) or a fade (valid) plays on the dots grid.
 */
using DravaRel.ViewModels.Extensions;
using Plugin.Vibrate;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DravaRel.Views.Views
{
    public partial class PincodeView : ContentView
    {
        /// <summary>
        /// When this flag changes, the dots are recolored, and if it is true the shake animation
        /// starts.
        /// </summary>
        public static readonly BindableProperty PincodeErrorProperty = BindableProperty.Create(nameof(PincodeError), typeof(bool), typeof(PincodeView), null, BindingMode.OneWay, propertyChanged: PincodeErrorPropertyChanged);

        /// <summary>
        /// When this flag changes, the dots are redrawn, and if it is true the fade animation
        /// starts.
        /// </summary>
        public static readonly BindableProperty PincodeValidProperty = BindableProperty.Create(nameof(PincodeValid), typeof(bool), typeof(PincodeView), null, BindingMode.OneWay, propertyChanged: PincodeValidPropertyChanged);

        /// <summary>
        /// Two-way, so digits entered on the pad flow back to the bound source, and every change
        /// redraws the dots.
        /// </summary>
        public static readonly BindableProperty PincodeProperty = BindableProperty.Create(nameof(Pincode), typeof(string), typeof(PincodeView), string.Empty, BindingMode.TwoWay, propertyChanged: PincodePropertyChanged);

        public static readonly BindableProperty MessageProperty = BindableProperty.Create(nameof(Message), typeof(string), typeof(PincodeView));

        public static readonly BindableProperty HintProperty = BindableProperty.Create(nameof(Hint), typeof(string), typeof(PincodeView));

        public static readonly BindableProperty ExtraButtonVisibleProperty = BindableProperty.Create(nameof(ExtraButtonVisible), typeof(bool), typeof(PincodeView), false);

        public static readonly BindableProperty ExtraButtonImageProperty = BindableProperty.Create(nameof(ExtraButtonImage), typeof(string), typeof(PincodeView), string.Empty);

        public static readonly BindableProperty ExtraButtonCommandProperty = BindableProperty.Create(nameof(ExtraButtonCommand), typeof(ICommand), typeof(PincodeView));

        public PincodeView()
        {
            InitializeComponent();
            Pincode = string.Empty;
        }

        public bool PincodeError
        {
            get { return (bool)GetValue(PincodeErrorProperty); }
            set { SetValue(PincodeErrorProperty, value); }
        }

        public bool PincodeValid
        {
            get { return (bool)GetValue(PincodeValidProperty); }
            set { SetValue(PincodeValidProperty, value); }
        }

        public string Pincode
        {
            get { return (string)GetValue(PincodeProperty); }
            set { SetValue(PincodeProperty, value); }
        }

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public string Hint
        {
            get { return (string)GetValue(HintProperty); }
            set { SetValue(HintProperty, value); }
        }

        public bool ExtraButtonVisible
        {
            get { return (bool)GetValue(ExtraButtonVisibleProperty); }
            set { SetValue(ExtraButtonVisibleProperty, value); }
        }

        public string ExtraButtonImage
        {
            get { return (string)GetValue(ExtraButtonImageProperty); }
            set { SetValue(ExtraButtonImageProperty, value); }
        }

        public ICommand ExtraButtonCommand
        {
            get { return (ICommand)GetValue(ExtraButtonCommandProperty); }
            set { SetValue(ExtraButtonCommandProperty, value); }
        }

        private static void PincodePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as PincodeView)?.UpdateCheckDots();
        }

        /// <summary>
        /// Redraws before animating so the dot color already matches the new error state when the
        /// shake starts.
        /// </summary>
        private static void PincodeErrorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as PincodeView)?.UpdateCheckDots();
            (bindable as PincodeView)?.ValidatePin();
        }

        private static void PincodeValidPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as PincodeView)?.UpdateCheckDots();
            (bindable as PincodeView)?.ValidatePin();
        }

        /// <summary>
        /// Dot n is visible once the PIN has at least n characters. For "123", dots 1–3 and the
        /// back button show and dots 4–5 hide. Characters past the fifth add no dot.
        /// </summary>
        private void UpdateCheckDots()
        {
            SetColorAndVisibility(checked1, Pincode.Length >= 1);
            SetColorAndVisibility(checked2, Pincode.Length >= 2);
            SetColorAndVisibility(checked3, Pincode.Length >= 3);
            SetColorAndVisibility(checked4, Pincode.Length >= 4);
            SetColorAndVisibility(checked5, Pincode.Length >= 5);
            pad_back.IsVisible = Pincode.Length >= 1;
        }

        private void SetColorAndVisibility(Label control, bool visible)
        {
            control.IsVisible = visible;
            // The color is read from PincodeError each time, so it changes only when this redraw
            // runs.
            control.TextColor = PincodeError ? Colors.DangerDefault : Colors.PrimaryDarker;
        }

        private void ValidatePin()
        {
            // The animations are started with Task.Run and not awaited, so the property callback
            // returns at once. If both flags are true, the shake and the fade both run.
            if (PincodeError) Task.Run(async () => { await ShakeIt(checkDotsGrid); });

            if (PincodeValid)
            {
                Task.Run(async () => { await FadeIt(checkDotsGrid); });
            }
        }

        private void OnNumberClicked(object sender, EventArgs e)
        {
            // The digit comes from the button's own text, and a button whose text isn't a number
            // adds nothing. Appending the int converts it to text, so "12" plus 3 gives "123".
            if (int.TryParse((sender as Button)?.Text, out int number)) { Pincode += number; }
        }

        private void OnBackSpaceClicked(object sender, EventArgs e)
        {
            // On an empty PIN the length passed is 0, so the value stays "" instead of Substring
            // throwing.
            Pincode = Pincode.Substring(0, Pincode.Length > 0 ? Pincode.Length - 1 : 0);
        }

        private async Task ShakeIt(Layout control)
        {
            uint timeout = 50;
            var v = CrossVibrate.Current;
            // The device vibrates for one second, longer than the shake, which is six 50 ms moves
            // of shrinking amplitude (±15, ±10, ±5), about 300 ms in all.
            v.Vibration(TimeSpan.FromSeconds(1));
            await control.TranslateTo(-15, 0, timeout);
            await control.TranslateTo(15, 0, timeout);
            await control.TranslateTo(-10, 0, timeout);
            await control.TranslateTo(10, 0, timeout);
            await control.TranslateTo(-5, 0, timeout);
            await control.TranslateTo(5, 0, timeout);
            // The last move leaves the grid at +5, so the offset is put back to 0.
            control.TranslationX = 0;
        }

        private async Task FadeIt(Layout control)
        {
            uint timeout = 300;
            // Fades out and back in at 300 ms each, about 600 ms in total, ending fully opaque.
            await control.FadeTo(0, timeout);
            await control.FadeTo(1, timeout);
        }
    }
}
