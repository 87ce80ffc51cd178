using System.Text.RegularExpressions;

namespace DravaRel.Utils.Helpers
{
    public static class HtmlSanitizer
    {
        private static readonly Regex ScriptOrStyle = new Regex(@"<\s*(script|style|iframe|object|embed)[^>]*>.*?<\s*/\s*\1\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex SelfClosingDanger = new Regex(@"<\s*(script|iframe|object|embed|link|meta)[^>]*/?>", RegexOptions.IgnoreCase);
        private static readonly Regex EventAttribute = new Regex(@"(?:\s+|(?<=[/""']))on[a-z]+\s*=\s*(""[^""]*""|'[^']*'|[^\s>]+)", RegexOptions.IgnoreCase);
        private static readonly Regex JavascriptUrl = new Regex(@"(href|src)\s*=\s*(?:([""'])\s*javascript:[^""']*\2|javascript:[^\s>]*)", RegexOptions.IgnoreCase);

        public static string Sanitize(string html)
        {
            // Null or empty input is returned unchanged.
            if (string.IsNullOrEmpty(html))
            {
                return html;
            }

            // Paired elements go with their content first, so the lone-tag pass cannot strip only
            // the opening tag and leave the body.
            var result = ScriptOrStyle.Replace(html, string.Empty);
            result = SelfClosingDanger.Replace(result, string.Empty);
            result = EventAttribute.Replace(result, string.Empty);
            // href="javascript:x()" becomes href="#"; an unquoted value becomes href=#.
            result = JavascriptUrl.Replace(result, "$1=$2#$2");
            return result.Trim();
        }
    }
}
