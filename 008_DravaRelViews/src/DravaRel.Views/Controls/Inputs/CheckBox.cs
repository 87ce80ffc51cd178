/*
 * An icon label renders checkbox or radio-button states as font glyphs. Every bindable property
 * change, and any IsEnabled change, funnels into SetState, which picks the glyph, color, font
 * family and size from IsChecked, IsEnabled and UseAsRadioButton. Only an IsChecked change asks
 * for animation, and the animation plays only when UseAnimation is true.
 */
using System;
using DravaRel.ViewModels.Extensions;
using Xamarin.Forms;

namespace DravaRel.Views.Controls
{
    public class CheckBox : IconLabel
    {
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, propertyChanged: (ctrl, o, n) => (ctrl as CheckBox).SetState(true));

        public static readonly BindableProperty UnCheckedIconProperty =
            BindableProperty.Create(nameof(UnCheckedIcon), typeof(string), typeof(CheckBox), string.Empty, propertyChanged: (ctrl, o, n) => (ctrl as CheckBox).SetState());

        public static readonly BindableProperty UseAnimationProperty =
            BindableProperty.Create(nameof(UseAnimation), typeof(bool), typeof(CheckBox), false);

        public static readonly BindableProperty UseAsRadioButtonProperty =
            BindableProperty.Create(nameof(UseAsRadioButton), typeof(bool), typeof(CheckBox), false, propertyChanged: (ctrl, o, n) => (ctrl as CheckBox).SetState());

        public bool UseAnimation
        {
            get => (bool)GetValue(UseAnimationProperty);
            set => SetValue(UseAnimationProperty, value);
        }

        public bool UseAsRadioButton
        {
            get => (bool)GetValue(UseAsRadioButtonProperty);
            set => SetValue(UseAsRadioButtonProperty, value);
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public string UnCheckedIcon
        {
            get => (string)GetValue(UnCheckedIconProperty);
            set => SetValue(UnCheckedIconProperty, value);
        }

        public CheckBox() : base(Icons.SolidFont)
        {
            FontSize = Device.GetNamedSize(NamedSize.Large, this);
            SetState();

            // The unchecked glyph and font depend on IsEnabled, which has no callback here, so
            // enabling or disabling the control re-runs SetState.
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "IsEnabled")
                {
                    SetState();
                }
            };
        }

        private void SetState(bool animate = false)
        {
            // The animation is only scheduled here and runs on later frames, so it is the newly
            // assigned glyph below that scales and fades in.
            if (UseAnimation && animate)
            {
                Animate();
            }

            // The checked state looks the same whether or not the control is enabled: solid font
            // in PrimaryDarker.
            if (IsChecked)
            {
                Text = UseAsRadioButton ? Icons.CheckCircle : Icons.CheckboxChecked;
                TextColor = Colors.PrimaryDarker;
                FontFamily = Icons.SolidFont;
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(SolidIconLabel));
            }
            else
            {
                // When enabled, this picks Circle for a radio button or CheckboxUnChecked
                // otherwise; when disabled, it picks Circle or CheckboxDisabled. A disabled
                // unchecked radio button therefore differs from an enabled one only by the solid
                // font chosen on the next line.
                Text = IsEnabled ? UseAsRadioButton ? Icons.Circle : Icons.CheckboxUnChecked : UseAsRadioButton ? Icons.Circle : Icons.CheckboxDisabled;
                FontFamily = IsEnabled ? Icons.RegularFont : Icons.SolidFont;
                TextColor = Colors.Grey300;
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(SolidIconLabel));
            }
        }

        private void Animate()
        {
            var animation = new Animation();
            // Both tracks span the whole animation together: opacity rises from 0.5 to 1 while
            // scale shrinks from 1.5 to 1, so the glyph pops into place over the 300 ms.
            animation.WithConcurrent(f => Opacity = f, 0.5, 1);
            animation.WithConcurrent(f => Scale = f, 1.5, 1);

            this.Animate("OpacityAndScale", animation, length: Convert.ToUInt32(300));
        }
    }
}
