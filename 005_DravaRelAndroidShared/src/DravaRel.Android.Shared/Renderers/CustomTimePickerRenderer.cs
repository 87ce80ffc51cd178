/*
 * Renders CustomTimePicker on Android, applying the element's text alignment as native gravity,
 * optional border removal and a hint colour. On attach it clears padding and applies all three.
 * Afterwards, changes to either alignment property re-apply gravity and changes to HasBorder
 * re-apply the border, while PlaceHolderColor is set only at attach. Two helpers map Forms
 * TextAlignment values to Android GravityFlags, one for each axis, and their results are OR-ed
 * into a single gravity value.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using DravaRel.Android.Shared.Renderers;
using DravaRel.Views.Controls;
using Android.Graphics.Drawables;
using System;

[assembly: ExportRenderer(typeof(CustomTimePicker), typeof(CustomTimePickerRenderer))]
namespace DravaRel.Android.Shared.Renderers
{
    public class CustomTimePickerRenderer : TimePickerRenderer
    {
        public CustomTimePickerRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
        {
            base.OnElementChanged(e);

            {
                if (e.NewElement != null)
                {
                    // The local shadows the Control property and holds the native control once the
                    // base call has handled the new element.
                    var Control = base.Control;
                    Control.SetPadding(0, 0, 0, 0);
                    UpdateGravity();
                    UpdateBorder();
                    UpdatePlaceHolderColor();
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Both alignment properties share one update because gravity is a single combined
            // value. The else-if means one notification triggers at most one of the two updates.
            if (e.PropertyName == CustomTimePicker.HorizontalTextAlignmentProperty.PropertyName ||
                e.PropertyName == CustomTimePicker.VerticalTextAlignmentProperty.PropertyName)
                UpdateGravity();
            else if (e.PropertyName == CustomTimePicker.HasBorderProperty.PropertyName)
                UpdateBorder();
        }

        private void UpdateGravity()
        {
            if (Control != null)
            {
                var customTimePicker = Element as CustomTimePicker;
                if (customTimePicker != null)
                {
                    // Example: HorizontalTextAlignment Center with VerticalTextAlignment Start
                    // gives CenterHorizontal | Top.
                    Control.Gravity = ToHorizontalGravityFlags(customTimePicker.HorizontalTextAlignment) | ToVerticalGravityFlags(customTimePicker.VerticalTextAlignment);
                }
            }
        }

        /// <summary>
        /// With HasBorder false the native background is cleared. With HasBorder true the existing
        /// background is kept, because nothing here rebuilds it.
        /// </summary>
        private void UpdateBorder()
        {
            if (Control != null)
            {
                var customTimePicker = Element as CustomTimePicker;
                if (customTimePicker != null)
                {
                    if (!customTimePicker.HasBorder)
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
                var customTimePicker = Element as CustomTimePicker;
                if (customTimePicker != null)
                {
                    Control.SetHintTextColor(customTimePicker.PlaceHolderColor.ToAndroid());
                }
            }
        }

        /// <summary>
        /// Center maps to CenterHorizontal and End maps to End. Start and any other value fall to
        /// Start.
        /// </summary>
        private GravityFlags ToHorizontalGravityFlags(TextAlignment alignment)
        {
            switch (alignment)
            {
                case TextAlignment.Center:
                    return GravityFlags.CenterHorizontal;
                case TextAlignment.End:
                    return GravityFlags.End;
                default:
                    return GravityFlags.Start;
            }
        }

        /// <summary>
        /// Start maps to Top and End maps to Bottom. Center and any other value fall to
        /// CenterVertical, so the two axes have different defaults.
        /// </summary>
        private GravityFlags ToVerticalGravityFlags(TextAlignment alignment)
        {
            switch (alignment)
            {
                case TextAlignment.Start:
                    return GravityFlags.Top;
                case TextAlignment.End:
                    return GravityFlags.Bottom;
                default:
                    return GravityFlags.CenterVertical;
            }
        }
    }
}
