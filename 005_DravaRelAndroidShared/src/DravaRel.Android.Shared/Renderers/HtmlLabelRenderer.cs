/*
 * Shows HtmlLabel text as parsed HTML in a TextView that this renderer owns and installs as the
 * label's native control. On attach and on every element property change, ResetNativeControl
 * re-parses Text, applies the line limit, colour and size, and copies AutomationId to the content
 * description. It then sets the same TextView as the native control again. The auto-link mask
 * turns web addresses, email addresses, phone numbers and map addresses in the text into links.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Util;
using Android.Views;
using Android.Widget;
using System.ComponentModel;
using DravaRel.Android.Shared.Renderers;
using DravaRel.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(HtmlLabel), typeof(HtmlLabelRenderer))]
namespace DravaRel.Android.Shared.Renderers
{
    /// <summary>
    /// The html label renderer.
    /// </summary>
    public class HtmlLabelRenderer : LabelRenderer
    {
        /// <summary>
        /// Created once in the constructor and reused for every element and every reset, so
        /// settings left by an earlier reset stay on it.
        /// </summary>
        private TextView textView;

        /// <summary>
        /// Initializes a new instance of the <see cref="DravaRel.Android.Shared.Renderers.HtmlLabelRenderer"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        public HtmlLabelRenderer(Context context)
            : base(context)
        {
            this.textView = new TextView(context);
            this.textView.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            // MatchOptions.All turns on every auto-link kind at once.
            this.textView.AutoLinkMask = MatchOptions.All;
        }

        /// <summary>
        /// On element changed.
        /// </summary>
        /// <param name="e">E.</param>
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            // The reset runs before the base call, so the custom TextView is already the native
            // control when the base renderer handles the element. When Element is null, the cast
            // yields null and the reset returns early.
            this.ResetNativeControl((HtmlLabel)Element);
            base.OnElementChanged(e);
        }

        /// <summary>Called when an element's property changes.</summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">The event arguments.</param>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Runs for any property change, not only Text, so each change re-parses the whole HTML
            // string.
            this.ResetNativeControl((HtmlLabel)Element);
        }

        /// <summary>
        /// Resets the native control.
        /// </summary>
        /// <param name="htmlLabel">Html label.</param>
        private void ResetNativeControl(HtmlLabel htmlLabel)
        {
            if (htmlLabel == null)
            {
                return;
            }

            // With null text, parsing and styling are skipped, but the content description and
            // native control are still set.
            if (this.Element.Text != null)
            {
                ISpanned text;

                // API 24 (N) and later use the overload with flags in legacy mode. Earlier
                // versions use the single-argument overload, whose deprecation warning 618 is
                // suppressed.
                if (global::Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.N)
                {
                    text = Html.FromHtml(this.Element.Text, FromHtmlOptions.ModeLegacy);
                }
                else
                {
#pragma warning disable 618
                    text = Html.FromHtml(this.Element.Text);
#pragma warning restore 618
                }

                // A NrOfLines of 0 or less leaves the TextView's current line settings as they
                // are.
                if (((HtmlLabel)this.Element).NrOfLines > 0)
                {
                    this.textView.SetSingleLine(false);
                    this.textView.SetMaxLines(((HtmlLabel)this.Element).NrOfLines);
                    // Text beyond the line limit ends in an ellipsis.
                    this.textView.Ellipsize = global::Android.Text.TextUtils.TruncateAt.End;
                }

                this.textView.SetTextColor(htmlLabel.TextColor.ToAndroid());
                // FontSize is read as density-independent pixels.
                this.textView.SetTextSize(global::Android.Util.ComplexUnitType.Dip, (float)htmlLabel.FontSize);

                this.textView.SetText(text, TextView.BufferType.Normal);
            }

            this.textView.ContentDescription = this.Element.AutomationId;
            this.SetNativeControl(this.textView);
        }
    }
}
