/*
 * Customises the Android date picker control for CustomDatePicker elements. Text gravity follows
 * the element's horizontal and vertical alignment, the native background is dropped when HasBorder
 * is false, and the hint uses PlaceHolderColor. All three are applied when a new element is
 * attached; after that, only alignment and HasBorder changes are reapplied. Each Update method
 * does nothing unless the native control exists and the element is a CustomDatePicker.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using DravaRel.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using DatePicker = Xamarin.Forms.DatePicker;

namespace DravaRel.Android.Shared.Renderers
{
    public class CustomDatePickerRenderer : DatePickerRenderer
    {
        public CustomDatePickerRenderer(Context context) : base(context)
        {
            
        }
        
        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                // Zeroes the native padding on all four sides before the styling below is applied.
                Control.SetPadding(0,0,0,0);
                UpdateGravity();
                UpdateBorder();
                UpdatePlaceHolderColor();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == CustomDatePicker.HorizontalTextAlignmentProperty.PropertyName
                || e.PropertyName == CustomDatePicker.VerticalTextAlignmentProperty.PropertyName)
            {
                UpdateGravity();
                return;
            }

            if (e.PropertyName == CustomDatePicker.HasBorderProperty.PropertyName)
            {
                UpdateBorder();
            }
        }

        private void UpdateGravity()
        {
            if (Control != null)
            {
                if (Element is CustomDatePicker datePicker)
                {
                    Control.Gravity = ToHorizontalGravityFlags(datePicker.HorizontalTextAlignment)
                                      | ToVerticalGravityFlags(datePicker.VerticalTextAlignment);
                }
            }
        }
        private void UpdateBorder()
        {
            if (Control != null)
            {
                if (Element is CustomDatePicker datePicker)
                {
                    // Hiding the border removes the whole native background drawable, and nothing
                    // keeps a copy of it.
                    if (!datePicker.HasBorder)
                    {
                        Control.SetBackground(null);
                        return;
                    }

                    // A removed background cannot be restored, so changing HasBorder from false
                    // back to true throws NotSupportedException. While the original background is
                    // still present, nothing needs to change.
                    if (Control.Background == null)
                    {
                        throw new System.NotSupportedException("Cannot change from no border to border, yet.");
                    }
                }
            }
        }

        private void UpdatePlaceHolderColor()
        {
            if (Control != null)
            {
                if (Element is CustomDatePicker datePicker)
                {
                   Control.SetHintTextColor(datePicker.PlaceHolderColor.ToAndroid()); 
                }
            }
        }

        /// <summary>
        /// Maps Forms alignment to horizontal gravity: Center to CenterHorizontal, End to End, and
        /// Start or any other value to Start. For example, End horizontal with Center vertical
        /// gives End | CenterVertical.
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
        /// The vertical mapping treats Start as Top and End as Bottom, and falls back to
        /// CenterVertical for Center or any other value.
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
