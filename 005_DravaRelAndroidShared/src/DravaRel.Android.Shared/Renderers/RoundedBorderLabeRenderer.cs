/*
 * Draws RoundedBorderLabel on Android with a rounded-rectangle GradientDrawable as the text view's
 * background. On attach it creates the drawable, sets padding and a 24 dp minimum width, and
 * applies the colours and radius. Later changes to the listed properties re-apply fill, stroke and
 * radius on that same drawable. DpToPixels converts density-independent sizes with the screen's
 * display metrics.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using System;
using System.ComponentModel;
using DravaRel.Android.Shared.Renderers;
using DravaRel.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(RoundedBorderLabel), typeof(RoundedBorderLabelRenderer))]
namespace DravaRel.Android.Shared.Renderers
{
    public class RoundedBorderLabelRenderer : LabelRenderer
    {
        public RoundedBorderLabelRenderer(Context context)
            : base(context)
        {
            AutoPackage = false;
        }

        /// <summary>
        /// Example: on a display with density 2.0, 24 dp becomes 48 pixels.
        /// </summary>
        public static float DpToPixels(Context context, float valueInDp)
        {
            var metrics = context.Resources.DisplayMetrics;
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, valueInDp, metrics);
        }

        public override void ChildDrawableStateChanged(global::Android.Views.View child)
        {
            base.ChildDrawableStateChanged(child);
            // work around disappearing label text when label added to some layouts: https://bugzilla.xamarin.com/show_bug.cgi?id=2358
            Control.Text = Control.Text;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // The cast throws if the new element is a Label of another type. A null new element,
            // as on detach, returns before any control setup.
            var label = (RoundedBorderLabel)e.NewElement;
            if (label == null)
                return;

            InitControl(label);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // BackgroundColor and Text are in the list too, so changes to them also re-apply the
            // drawable's fill, stroke and radius.
            if (e.PropertyName == RoundedBorderLabel.CurvedBackgroundColorProperty.PropertyName || e.PropertyName == RoundedBorderLabel.CurvedBorderColorProperty.PropertyName || e.PropertyName == RoundedBorderLabel.CurvedCornerRadiusProperty.PropertyName || e.PropertyName == RoundedBorderLabel.DisabledColorProperty.PropertyName || e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName || e.PropertyName == VisualElement.IsEnabledProperty.PropertyName || e.PropertyName == Label.TextProperty.PropertyName)
            {
                if (Element != null)
                    UpdateControlBackground((RoundedBorderLabel)Element);
            }
        }

        private void InitControl(RoundedBorderLabel label)
        {
            var gradiantDrawable = new GradientDrawable();
            gradiantDrawable.SetShape(ShapeType.Rectangle);

            Control.SetBackground(gradiantDrawable);

            // These padding values are raw pixels, unlike the minimum width below, which is
            // converted from dp.
            Control.SetPadding(8, 6, 8, 6);

            Control.SetMinWidth((int)DpToPixels(Context, 24));

            UpdateControlBackground(label);
        }

        private void UpdateControlBackground(RoundedBorderLabel label)
        {
            // Relies on InitControl having installed a GradientDrawable; the as-cast gives null
            // for any other background.
            GradientDrawable gradientDrawable = Control.Background as GradientDrawable;

            // A disabled label is filled with DisabledColor, while the border colour stays the
            // same in both states.
            gradientDrawable.SetColor(label.IsEnabled ? label.CurvedBackgroundColor.ToAndroid() : label.DisabledColor.ToAndroid());
            // The stroke width of 2 is in pixels and is not scaled by density.
            gradientDrawable.SetStroke(2, label.CurvedBorderColor.ToAndroid()); // border width and color
            // Example: a CurvedCornerRadius of 10 at density 3.0 gives a 30-pixel corner radius.
            gradientDrawable.SetCornerRadius(DpToPixels(Context, Convert.ToSingle(label.CurvedCornerRadius)));
        }
    }
}
