/*
 * Renders CustomPicker on Android with zero padding, an optional background-free look and a hint
 * colour taken from the element. The border and hint colour are applied once when a new element is
 * attached. After that, only changes to HasBorder are re-applied, through the property-changed
 * handler.
 */
using Android.Content;
using Android.Text;
using Android.Widget;
using System;
using DravaRel.Android.Shared.Renderers;
using DravaRel.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomPicker), typeof(CustomPickerRenderer))]
namespace DravaRel.Android.Shared.Renderers
{
    public class CustomPickerRenderer : PickerRenderer
    {
        public CustomPickerRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            {
                if (e.NewElement != null)
                {
                    // The local shadows the Control property and reads the native control once the
                    // base call has handled the new element.
                    var Control = base.Control;
                    Control.SetPadding(0, 0, 0, 0);
                    UpdateBorder();
                    UpdatePlaceHolderColor();
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == CustomPicker.HasBorderProperty.PropertyName)
                UpdateBorder();
        }

        /// <summary>
        /// With HasBorder false the native background is cleared. With HasBorder true the existing
        /// background is kept, because nothing here rebuilds it.
        /// </summary>
        private void UpdateBorder()
        {
            if (Control != null)
            {
                var customPicker = Element as CustomPicker;
                if (customPicker != null)
                {
                    if (!customPicker.HasBorder)
                        Control.SetBackground(null);
                    else
                    {
                        // A null background means it was cleared earlier. For example, HasBorder
                        // false at attach and then true later reaches this throw.
                        if (Control.Background == null)
                            throw new NotSupportedException("Cannot change from no border to border, yet.");
                    }
                }
            }
        }

        private void UpdatePlaceHolderColor()
        {
            if (Control != null)
            {
                var customPicker = Element as CustomPicker;
                if (customPicker != null)
                {
                    // The Forms PlaceHolderColor is converted to an Android colour and used for
                    // the hint text.
                    Control.SetHintTextColor(customPicker.PlaceHolderColor.ToAndroid());
                }
            }
        }
    }
}
