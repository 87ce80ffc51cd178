/*
 * Replaces a HtmlLabel's native control with a TextView that shows the label's Text parsed as
 * HTML, with tappable links. One TextView is created in the constructor. ResetNativeControl
 * refills it on element change and on every property change, then sets it as the native control.
 * LinkifyHtml turns the HTML into a Spannable, detects plain-text links, and restores the anchors
 * from the HTML.
 */
using Magister.UI.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System.ComponentModel;
using Android.Widget;
using Android.Content;
using Android.Text;
using Java.Lang;
using Android.Text.Util;
using Android.Util;
using Android.Views;

namespace Magister.Droid.Renderers
    {
    public class HtmlLabelRenderer : LabelRenderer
    {
        TextView textView;
        public HtmlLabelRenderer(Context context) : base(context)
        {
            textView = new TextView(context);
            // -2 is WRAP_CONTENT for both width and height.
            textView.LayoutParameters = new ViewGroup.LayoutParams(-2, -2);
            textView.SetPadding(12, 0, 0, 0);
            // LinkMovementMethod makes link spans respond to taps.
            textView.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
        }

	    protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
	    {
            base.OnElementChanged(e);
            // Element must be an HtmlLabel; the cast throws for any other Label type.
            ResetNativeControl((HtmlLabel)Element);
	    }

	    protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
	    {
            base.OnElementPropertyChanged(sender, e);

            ResetNativeControl((HtmlLabel)Element);
        }

        void ResetNativeControl(HtmlLabel htmlLabel)
        {
            if (htmlLabel == null){
                return;
            }

    	    // With null Text the TextView keeps its previous content but is still set as the
    	    // native control.
    	    if(Element.Text != null)
	        {
	           textView.SetTextSize(ComplexUnitType.Sp, (float)htmlLabel.FontSize);
	           textView.SetText(LinkifyHtml(Element.Text, MatchOptions.All), TextView.BufferType.Spannable);
	           textView.SetTextColor(Element.TextColor.ToAndroid());
	        }

            SetNativeControl(textView);
        }

        /// <summary>
        /// Linkify.AddLinks drops existing URL spans from the text it processes. The loop therefore
        /// re-attaches every URLSpan from the parsed HTML at its original range, so both HTML
        /// anchors and detected links work.
        /// </summary>
        public static ICharSequence LinkifyHtml(string html, MatchOptions linkifyMask)
        {
            ISpanned text = Html.FromHtml(html);
            SpannableString spannableString = new SpannableString(text);
            Linkify.AddLinks(spannableString, linkifyMask);

            foreach (var u in text.GetSpans(0, text.Length(), Class.FromType(typeof(Android.Text.Style.URLSpan))))
            {
                var end = text.GetSpanEnd(u);
                var Start = text.GetSpanStart(u);
                spannableString.SetSpan(u, Start, end, 0);
            }

            return spannableString;
        }
    }
}
