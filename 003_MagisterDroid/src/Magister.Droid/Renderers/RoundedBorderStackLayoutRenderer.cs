/*
 * Draws a rounded outline around a RoundedBorderStackLayout in the colour of its Stroke property.
 * The base then draws the layout's children on top. SetWillNotDraw(false) makes Android call Draw
 * on this layout instead of skipping straight to its children.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Magister.UI.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Magister.Droid.Renderers
{
    public class RoundedBorderStackLayoutRenderer : VisualElementRenderer<RoundedBorderStackLayout>
    {
        public RoundedBorderStackLayoutRenderer(Context context) : base(context)
        {
            SetWillNotDraw(false);
        }

        public override void Draw(Canvas canvas)
        {
            using (Paint paintFill = new Paint())
            {
                paintFill.Color = Magister.UI.Extension.Colors.White.ToAndroid();
                paintFill.SetStyle(Paint.Style.Fill);

                paintFill.Color = Element.Stroke.ToAndroid();
                paintFill.SetStyle(Paint.Style.Stroke);

                // The outline uses the paint's final state: stroke style in the Stroke colour,
                // with 5-pixel corner radii, covering the whole canvas.
                canvas.DrawRoundRect(new RectF(0, 0, canvas.Width, canvas.Height), 5, 5, paintFill);
            }

            base.Draw(canvas);
        }
    }
}
