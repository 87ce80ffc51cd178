/*
 * Label renderer that lets text wrap: once the base has created the native TextView, it turns off
 * single-line mode and caps the label at two lines.
 */
using Android.Content;
using Magister.UI.Controls;
using Xamarin.Forms.Platform.Android;

namespace Magister.Droid.Renderers
{
    public class MultiLineLabelRenderer : LabelRenderer
    {
        public MultiLineLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Label> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.SetSingleLine(false);
                Control.SetMaxLines(2);
            }
        }
    }
}
