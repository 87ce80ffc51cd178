/*
 * Android ListView renderer that turns off the native list's fast-scroll thumb when a new element
 * is attached. It does nothing when the element is detached.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Magister.Droid.Renderers
{
    public class MagisterListViewNoScrollRenderer : ListViewRenderer
    {
        public MagisterListViewNoScrollRenderer(Context context) : base(context)
        {
        }

	    protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
	    {
            base.OnElementChanged(e);

            if (e.NewElement == null)
            {
                return;
            }

            if (Control != null)
            {
                Control.FastScrollEnabled = false;
            }
	    }
	}
}
