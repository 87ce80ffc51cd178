/*
 * Renders Xamarin.Forms activity indicators with CustomProgressBar from CustomProgressBarRenderer
 * instead of the default Android progress bar, always in indeterminate mode. The constructor that
 * takes a context passes the Android context on to the base renderer.
 */
using System;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using ActivityIndicator = Xamarin.Forms.ActivityIndicator;
using ProgressBar = Android.Widget.ProgressBar;

namespace DravaRel.Android.Shared.Renderers
{
    public class CustomActivityIndicatorRenderer : ActivityIndicatorRenderer
    {
        [Obsolete]
        public CustomActivityIndicatorRenderer()
        {
            
        }

        public CustomActivityIndicatorRenderer(global::Android.Content.Context context) : base(context)
        {
            
        }

        protected override ProgressBar CreateNativeControl()
        {
            return new CustomProgressBarRenderer.CustomProgressBar(Context)
            {
                Indeterminate = true,
            };
        }
    }
}
