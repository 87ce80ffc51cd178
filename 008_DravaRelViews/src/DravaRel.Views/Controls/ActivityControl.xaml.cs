/*
 * A non-interactive status overlay shows a message next to an indicator and fades in or out
 * whenever IsActive changes. The change callbacks of the bindable properties drive everything:
 * Text and Color are copied into the XAML-named children message and indicator, and IsActive
 * starts a fade. FadeTime has no callback and is read only when a fade begins, so a new value
 * applies to the next toggle.
 */
using System.Diagnostics.CodeAnalysis;
using DravaRel.ViewModels.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Controls
{
    public partial class ActivityControl : StackLayout
    {
        /// <summary>
        /// The callback runs only when the stored value actually changes, so each real flip of
        /// IsActive starts exactly one fade.
        /// </summary>
        public static readonly BindableProperty IsActiveProperty =
            BindableProperty.Create(nameof(IsActive), typeof(bool), typeof(ActivityControl), default(bool), BindingMode.TwoWay, propertyChanged: IsActivePropertyChanged);

        public static readonly BindableProperty FadeTimeProperty =
            BindableProperty.Create(nameof(FadeTime), typeof(uint), typeof(ActivityControl), 400U, BindingMode.TwoWay);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(ActivityControl), string.Empty, BindingMode.TwoWay, propertyChanged: TextPropertyChanged);

        /// <summary>
        /// Defaults never trigger these callbacks, so the Grey600 and empty-text defaults are not
        /// pushed to message or indicator. Those children keep their XAML values until Text or
        /// Color is set to a different value.
        /// </summary>
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(ActivityControl), Colors.Grey600, BindingMode.TwoWay, propertyChanged: ColorPropertyChanged);

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        public uint FadeTime
        {
            get => (uint)GetValue(FadeTimeProperty);
            set => SetValue(FadeTimeProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public ActivityControl()
        {
            InitializeComponent();
            InputTransparent = true;//прозрачний інпут - нічого не реагує, кожна дія пропускається
        }

        [SuppressMessage("ReSharper", "AsyncVoidMethod", Justification = "Event handling")]
        static async void IsActivePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ActivityControl ctrl)
            {
                var opacity = ctrl.IsActive ? 1.0 : 0.0;
                // The control is made visible before fading so that a fade-in from opacity 0 can
                // be seen. For example, IsActive true fades to 1.0 over FadeTime, which is 400 ms
                // by default.
                ctrl.IsVisible = true;

                await ctrl.FadeTo(opacity, ctrl.FadeTime, Easing.Linear);

                // IsActive is read again after the await, so if it flipped mid-fade the final
                // visibility matches the latest value. A finished fade-out ends hidden.
                ctrl.IsVisible = ctrl.IsActive;
            }
        }

        private static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ActivityControl a)
            {
                a.message.Text = a.Text;
            }
        }

        private static void ColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ActivityControl a)
            {
                a.message.TextColor = a.Color;
                a.indicator.Color = a.Color;
            }
        }
    }
}
