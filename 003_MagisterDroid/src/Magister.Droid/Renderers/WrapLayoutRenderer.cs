/*
 * Draws a WrapLayout's border: a rounded outline in BorderColor with 5-pixel corners across the
 * whole canvas. It is drawn before the base renders the children, so they appear on top of it.
 */
using Android.Content;
using Android.Graphics;
using Magister.UI.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Magister.Droid.Renderers
{
    public class WrapLayoutRenderer : VisualElementRenderer<WrapLayout>
    {
        public WrapLayoutRenderer(Context context) : base(context)
        {
        }

        public override void Draw(Canvas canvas)
        {
            using (var paintFill = new Paint())
            {
                paintFill.Color = Element.BackgroundColor.ToAndroid();
                paintFill.SetStyle(Paint.Style.Fill);

                paintFill.Color = Element.BorderColor.ToAndroid();
                paintFill.SetStyle(Paint.Style.Stroke);

                canvas.DrawRoundRect(new RectF(0, 0, canvas.Width, canvas.Height), 5, 5, paintFill);
            }

            base.Draw(canvas);
        }
    }
}
