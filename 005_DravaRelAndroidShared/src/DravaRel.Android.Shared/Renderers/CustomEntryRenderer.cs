/*
 * Renders CustomEntry on Android through the Xamarin.Forms entry renderer. When the element asks
 * for no border, it clears the native background and padding, and for every CustomEntry it
 * re-applies horizontal text alignment through a non-public base method found by reflection.
 * Numeric keyboards accept digits, comma and period.
 */
using Android.Content;
using Android.Text;
using Android.Text.Method;
using System.Reflection;
using DravaRel.Android.Shared.Renderers;
using DravaRel.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomEntry), typeof(CustomEntryRenderer))]
namespace DravaRel.Android.Shared.Renderers
{
    public class CustomEntryRenderer : EntryRenderer
    {
        /// <summary>
        /// Found once for the type on the class above EntryRenderer; it is a non-public instance
        /// method with no parameters, so it is invoked on this with an empty argument array.
        /// </summary>
        private static MethodInfo updateTextAlignmentMethod = typeof(EntryRenderer).BaseType.GetMethod("UpdateHorizontalTextAlignment", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        public CustomEntryRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                var customEntry = Element as CustomEntry;

                if (customEntry != null)
                {
                    if (!customEntry.HasBorder)
                    {
                        Control.Background = null;
                        Control.SetPadding(0, 0, 0, 0);
                    }

                    updateTextAlignmentMethod.Invoke(this, new object[] { });
                }
            }
        }

        protected override NumberKeyListener GetDigitsKeyListener(InputTypes inputTypes)
        {
            // Ignores inputTypes and returns the same listener each time, so numeric input accepts
            // both separators, e.g. "3,5" as well as "3.5".
            return DigitsKeyListener.GetInstance("1234567890,.");
        }
    }
}
