/*
 * Replaces the renderer for every Xamarin.Forms ProgressBar, because it is exported for the base
 * ProgressBar type rather than a subclass. The native control is a nested ProgressBar subclass,
 * styled horizontal, determinate and with a maximum of 10000. If restoring saved instance state
 * throws, the nested class falls back to restoring from a snapshot of its own current state.
 */
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Widget;
using System;
using DravaRel.Android.Shared.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ProgressBar = Xamarin.Forms.ProgressBar;

[assembly: ExportRenderer(typeof(ProgressBar), typeof(CustomProgressBarRenderer))]
namespace DravaRel.Android.Shared.Renderers
{
    public class CustomProgressBarRenderer : ProgressBarRenderer
    {
        /// <summary>
        /// A parameterless constructor marked obsolete; the context constructor below is the one
        /// that passes a Context to the base.
        /// </summary>
        [Obsolete("Constructor is deprecated, please use the one that requires a context instead")]
        public CustomProgressBarRenderer()
        {
        }

        public CustomProgressBarRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Max of 10000 gives the native bar 10000 steps. For example, a native Progress of 2500
        /// fills a quarter of the bar.
        /// </summary>
        protected override global::Android.Widget.ProgressBar CreateNativeControl()
        {
            //The Android progress bar does not support animation by default.
            //This can be enabled by replacing the progress bar with a locally
            //defined control.
            return new CustomProgressBar(Context, null, global::Android.Resource.Attribute.ProgressBarStyleHorizontal)
            {
                Indeterminate = false,
                Max = 10000
            };
        }

        /// <summary>
        /// Its constructors mirror the Android ProgressBar constructors. The
        /// IntPtr/JniHandleOwnership one is the form Xamarin.Android uses to wrap an existing Java
        /// instance.
        /// </summary>
        internal class CustomProgressBar : global::Android.Widget.ProgressBar
        {
            public CustomProgressBar(Context context) : base(context)
            {
            }

            public CustomProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
            {
            }

            public CustomProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
            {
            }

            public CustomProgressBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
            {
            }

            protected CustomProgressBar(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            /// <summary>
            /// Any exception from the normal restore is caught. The control then restores from a
            /// state it has just saved from itself, so it keeps what it currently shows.
            /// </summary>
            public override void OnRestoreInstanceState(IParcelable state)
            {
                try
                {
                    base.OnRestoreInstanceState(state);
                }
                catch
                {
                    // An exception thrown by this second restore is not caught here.
                    base.OnRestoreInstanceState(OnSaveInstanceState());
                }
            }
        }
    }
}
