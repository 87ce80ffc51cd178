/*
 * Label that takes HTML in Text and shows it as plain text, turning breaks and closing block tags
 * into newlines.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace DravaRel.Views.Controls
{
    public class HtmlLabel : Label
    {
        /// <summary>
        /// Hides Label.TextProperty. The raw HTML stays in this property, while the change handler
        /// writes the converted text to the base Label's Text, which is the text shown.
        /// </summary>
        public static new readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(HtmlLabel), null,
                propertyChanged: (b, o, n) => ((Label)b).Text = ToPlainText((string)n));

        /// <summary>
        /// Changes are copied to MaxLines. The -1 default fires no change, so MaxLines keeps its
        /// own value until NrOfLines is set.
        /// </summary>
        public static readonly BindableProperty NrOfLinesProperty =
            BindableProperty.Create(nameof(NrOfLines), typeof(int), typeof(HtmlLabel), -1,
                propertyChanged: (b, o, n) => ((HtmlLabel)b).MaxLines = (int)n);

        public new string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public int NrOfLines
        {
            get => (int)GetValue(NrOfLinesProperty);
            set => SetValue(NrOfLinesProperty, value);
        }

        private static string ToPlainText(string html)
        {
            if (string.IsNullOrEmpty(html)) return html;
            // Example: "<p>A &amp; B</p><br/>C" first becomes "<p>A &amp; B\n\nC", then "A &amp;
            // B\n\nC" once the tags are removed, then "A & B\n\nC" after decoding and trimming.
            var text = Regex.Replace(html, @"<\s*(br|/p|/div|/li)\s*/?\s*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", string.Empty);
            return WebUtility.HtmlDecode(text).Trim();
        }
    }
}
