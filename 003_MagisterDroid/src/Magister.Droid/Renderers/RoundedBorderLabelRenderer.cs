/*
 * Draws a RoundedBorderLabel on a rounded rectangle whose fill, 2-pixel border and corner radius
 * come from the label's Curved... properties. OnElementChanged installs one GradientDrawable as
 * the control background through InitControl. Later property changes only recolour and reshape
 * that same drawable in UpdateControlBackground, which relies on InitControl having run first.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Magister.UI.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

namespace Magister.Droid.Renderers
{
    public class RoundedBorderLabelRenderer : LabelRenderer
    {
        public RoundedBorderLabelRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        /// <summary>
        /// Converts dp to pixels using the display density, e.g. a CurvedCornerRadius of 8 becomes
        /// 24 px at density 3.0.
        /// </summary>
        public static float DpToPixels(Context context, float valueInDp)
        {
            var metrics = context.Resources.DisplayMetrics;
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, valueInDp, metrics);
        }

        public override void ChildDrawableStateChanged(View child)
        {
            base.ChildDrawableStateChanged(child);
            // Assigning the text back to itself makes the TextView set it again, so the label is
            // laid out and redrawn after a child's drawable state changes.
            Control.Text = Control.Text;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            // The cast throws for any Label that is not a RoundedBorderLabel. A null NewElement
            // means the renderer is being detached.
            var buttonElement = (RoundedBorderLabel)e.NewElement;
            if (buttonElement == null)
            {
                return;
            }
            InitControl(buttonElement);
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Text and IsEnabled changes also rerun the background update, along with the three
            // Curved properties and BackgroundColor.
            if (e.PropertyName == RoundedBorderLabel.CurvedBackgroundColorProperty.PropertyName ||
                e.PropertyName == RoundedBorderLabel.CurvedBorderColorProperty.PropertyName ||
                e.PropertyName == RoundedBorderLabel.CurvedCornerRadiusProperty.PropertyName ||
                e.PropertyName == BackgroundColorProperty.PropertyName ||
                e.PropertyName == IsEnabledProperty.PropertyName ||
                e.PropertyName == Label.TextProperty.PropertyName)
            {
                if (Element != null)
                {
                    UpdateControlBackground((RoundedBorderLabel)Element);
                }
            }
        }

        private void InitControl(RoundedBorderLabel label)
        {
            var shapeDrawable = new GradientDrawable();
            shapeDrawable.SetShape(ShapeType.Rectangle);
            Control.SetBackground(shapeDrawable);
            UpdateControlBackground(label);
        }

        private void UpdateControlBackground(RoundedBorderLabel label)
        {
            // Precondition: the control background is still the GradientDrawable set in
            // InitControl, since the as-cast gives null for any other drawable.
            var shapeDrawable = Control.Background as GradientDrawable;
            shapeDrawable.SetColor(label.CurvedBackgroundColor.ToAndroid());
            shapeDrawable.SetStroke(2, label.CurvedBorderColor.ToAndroid());
            // CurvedCornerRadius is treated as dp and converted to pixels for the drawable.
            shapeDrawable.SetCornerRadius(DpToPixels(Context, Convert.ToSingle(label.CurvedCornerRadius)));
        }
    }
}
