/*
 * Renders a checkbox as an icon-font label. Changing the checked state, the unchecked icon, either
 * color or IsEnabled calls SetState, which picks the glyph text, the text color and the font size.
 * The bindable-property callbacks pass binding-driven changes back into the CLR setters, so bound
 * values and direct assignments go through the same path. The IsChecked setter can also play a
 * flip animation before the state is redrawn.
 */
using System;
using Magister.UI.Extension;
using Xamarin.Forms;

namespace Magister.UI.Controls
{
    public class CheckBox : CustomIconLabel
    {
        public bool UseAnimation
        {
            get => (bool) GetValue(UseAnimationProperty);
            set => SetValue(UseAnimationProperty, value);
        }

        public bool IsChecked
        {
            get => (bool) GetValue(IsCheckedProperty);
            set
            {
                // The value is stored before SetState runs because SetState reads IsChecked back
                // from the bindable property.
                SetValue(IsCheckedProperty, value);

                // The new value also sets the flip direction: checking starts the rotation at 90
                // degrees and unchecking starts it at -90.
                if(UseAnimation)
                    Animate(value);

                SetState();
            }
        }

        public string UnCheckedIcon
        {
            get => (string) GetValue(UnCheckedIconProperty);
            set
            {
                SetValue(UnCheckedIconProperty, value);
                SetState();
            }
        }

        public Color CheckedColor
        {
            get => (Color) GetValue(CheckedColorProperty);
            set => SetValue(CheckedColorProperty, value);
        }

        public Color UnCheckedColor
        {
            get => (Color) GetValue(UnCheckedColorProperty);
            set => SetValue(UnCheckedColorProperty, value);
        }

        /// <summary>
        /// There are three outcomes. Checked shows the checked glyph in CheckedColor at the scaled
        /// Large size. Unchecked with a non-blank UnCheckedIcon shows that text in black at the
        /// unscaled Micro size. Any other unchecked state shows the unchecked or disabled glyph in
        /// UnCheckedColor at the scaled Large size.
        /// </summary>
        private void SetState()
        {
            if(IsChecked)
            {
                Text = Icons.CheckboxChecked;
                TextColor = CheckedColor;
                // For example, a Large named size of 20 gives 32.4 on Android and 32 on other
                // platforms.
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(CustomIconLabel)) *
                           PlatformIconScaling(Device.RuntimePlatform);
            }
            else
            {
                if(!string.IsNullOrWhiteSpace(UnCheckedIcon))
                {
                    Text = UnCheckedIcon;
                    TextColor = Colors.Black;
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(CustomIconLabel));
                }
                else
                {
                    // IsEnabled chooses between the two glyphs here, which is why the constructor
                    // redraws whenever IsEnabled changes.
                    Text = IsEnabled ? Icons.CheckboxUnChecked : Icons.CheckboxDisabled;
                    TextColor = UnCheckedColor;
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(CustomIconLabel)) *
                               PlatformIconScaling(Device.RuntimePlatform);
                }
            }
        }

        /// <summary>
        /// Only the exact string "Android" gets 1.62, and every other platform string falls through
        /// to 1.60.
        /// </summary>
        private double PlatformIconScaling(string runtimePlatform)
        {
            switch(runtimePlatform)
            {
                case "Android":
                    return 1.62;
                default:
                    return 1.60;
            }
        }

        public CheckBox()
        {
            FontSize = Device.GetNamedSize(NamedSize.Large, this); // the default size is large
            SetState();

            // IsEnabled is inherited and has no callback in this class, so the PropertyChanged
            // event is used to refresh the enabled or disabled glyph.
            PropertyChanged += (sender, e) =>
            {
                if(e.PropertyName == "IsEnabled") SetState();
            };
        }

        /// <summary>
        /// Opacity rises from 0.5 to 1 while RotationY returns from plus or minus 90 to 0. Both run
        /// together over 300 ms with 16 ms frames.
        /// </summary>
        private void Animate(bool flipLeft)
        {
            var animation = new Animation();
            animation.WithConcurrent(f => Opacity = f, 0.5, 1);
            animation.WithConcurrent(f => RotationY = f, flipLeft ? 90 : -90, 0, Easing.Linear);
            this.Animate("Flip", animation, rate: 16, length: Convert.ToUInt32(300));
        }

        #region BindableProperties

        /// <summary>
        /// The default binding mode is TwoWay, so a bound source can receive IsChecked changes made
        /// on the control.
        /// </summary>
        public static BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay,
                null, OnIsCheckedPropertyChanging);

        public static BindableProperty CheckedColorProperty =
            BindableProperty.Create(nameof(CheckedColor), typeof(Color), typeof(CheckBox), Colors.PrimaryDefault,
                BindingMode.OneWay, null, CheckboxColorPropertyChanged);

        public static BindableProperty UnCheckedColorProperty =
            BindableProperty.Create(nameof(UnCheckedColor), typeof(Color), typeof(CheckBox), Colors.Grey200,
                BindingMode.OneWay, null, CheckboxColorPropertyChanged);

        public static BindableProperty UnCheckedIconProperty =
            BindableProperty.Create(nameof(UnCheckedIcon), typeof(string), typeof(CheckBox), string.Empty,
                BindingMode.TwoWay, null, OnUnCheckedIconPropertyChanging);

        public static BindableProperty UseAnimationProperty =
            BindableProperty.Create(nameof(UseAnimation), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay,
                null, OnUseAnimationPropertyChanging);

        /// <summary>
        /// Using as with the null-conditional call means a bindable object that is not a CheckBox
        /// is ignored rather than throwing.
        /// </summary>
        private static void CheckboxColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var checkBox = bindable as CheckBox;
            checkBox?.SetState();
        }

        /// <summary>
        /// Setting IsChecked calls SetValue again with the value already stored. Xamarin.Forms
        /// raises no further change callback for an equal value, so the callback does not recurse.
        /// </summary>
        private static void OnIsCheckedPropertyChanging(BindableObject bindable, object oldValue, object newValue)
        {
            var checkBox = (CheckBox) bindable;
            if(newValue != oldValue) checkBox.IsChecked = (bool) newValue;
        }

        private static void OnUnCheckedIconPropertyChanging(BindableObject bindable, object oldValue, object newValue)
        {
            var checkBox = (CheckBox) bindable;
            if(newValue != oldValue) checkBox.UnCheckedIcon = (string) newValue;
        }

        private static void OnUseAnimationPropertyChanging(BindableObject bindable, object oldValue, object newValue)
        {
            var checkBox = (CheckBox) bindable;
            if(newValue != oldValue) checkBox.UseAnimation = (bool) newValue;
        }

        #endregion
    }
}
