// Stands in for Xamarin.Forms (XAML): parser of markup extension syntax "{prefix:Name positional, Prop=Value, Prop={Nested ...}}".
using System.Collections.Generic;
using System.Text;

namespace Xamarin.Forms.Xaml
{
    sealed class MarkupNode
    {
        public string Prefix;
        public string Name;
        public readonly List<object> Positional = new List<object>();
        public readonly List<KeyValuePair<string, object>> Named = new List<KeyValuePair<string, object>>();

        public override string ToString() => "{" + (string.IsNullOrEmpty(Prefix) ? "" : Prefix + ":") + Name + "}";
    }

    static class MarkupParser
    {
        public static bool IsMarkup(string value)
        {
            return value != null && value.Length > 1 && value[0] == '{' && value[1] != '}';
        }

        public static string Unescape(string value)
        {
            return value != null && value.StartsWith("{}") ? value.Substring(2) : value;
        }

        public static MarkupNode Parse(string text)
        {
            var pos = 0;
            var node = ParseNode(text, ref pos);
            SkipWs(text, ref pos);
            if (pos != text.Length)
                throw new XamlParseException("unexpected text after markup extension: " + text);
            return node;
        }

        static MarkupNode ParseNode(string s, ref int pos)
        {
            SkipWs(s, ref pos);
            Expect(s, ref pos, '{');
            SkipWs(s, ref pos);
            var start = pos;
            while (pos < s.Length && !char.IsWhiteSpace(s[pos]) && s[pos] != '}' && s[pos] != ',')
                pos++;
            var full = s.Substring(start, pos - start);
            if (full.Length == 0)
                throw new XamlParseException("markup extension without a name: " + s);
            var node = new MarkupNode();
            var colon = full.IndexOf(':');
            node.Prefix = colon < 0 ? "" : full.Substring(0, colon);
            node.Name = colon < 0 ? full : full.Substring(colon + 1);
            SkipWs(s, ref pos);
            while (pos < s.Length && s[pos] != '}')
            {
                if (s[pos] == ',')
                {
                    pos++;
                    SkipWs(s, ref pos);
                }
                string key = null;
                var save = pos;
                var k = ReadKey(s, ref pos);
                SkipWs(s, ref pos);
                if (k != null && pos < s.Length && s[pos] == '=')
                {
                    key = k;
                    pos++;
                    SkipWs(s, ref pos);
                }
                else
                    pos = save;
                var value = ReadValue(s, ref pos);
                if (key == null)
                    node.Positional.Add(value);
                else
                    node.Named.Add(new KeyValuePair<string, object>(key, value));
                SkipWs(s, ref pos);
                if (pos < s.Length && s[pos] != ',' && s[pos] != '}')
                    throw new XamlParseException("unexpected '" + s[pos] + "' in markup extension: " + s);
            }
            Expect(s, ref pos, '}');
            return node;
        }

        static string ReadKey(string s, ref int pos)
        {
            var start = pos;
            while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '_' || s[pos] == '.' || s[pos] == ':'))
                pos++;
            return pos > start ? s.Substring(start, pos - start) : null;
        }

        static object ReadValue(string s, ref int pos)
        {
            if (pos < s.Length && s[pos] == '{' && !(pos + 1 < s.Length && s[pos + 1] == '}'))
                return ParseNode(s, ref pos);
            if (pos < s.Length && (s[pos] == '\'' || s[pos] == '"'))
            {
                var quote = s[pos++];
                var sb = new StringBuilder();
                while (pos < s.Length && s[pos] != quote)
                {
                    if (s[pos] == '\\' && pos + 1 < s.Length)
                        pos++;
                    sb.Append(s[pos++]);
                }
                Expect(s, ref pos, quote);
                return Unescape(sb.ToString());
            }
            var b = new StringBuilder();
            var depth = 0;
            while (pos < s.Length)
            {
                var c = s[pos];
                if (c == '\\' && pos + 1 < s.Length)
                {
                    b.Append(s[pos + 1]);
                    pos += 2;
                    continue;
                }
                if (c == '{')
                    depth++;
                else if (c == '}')
                {
                    if (depth == 0)
                        break;
                    depth--;
                }
                else if (c == ',' && depth == 0)
                    break;
                b.Append(c);
                pos++;
            }
            return Unescape(b.ToString().Trim());
        }

        static void SkipWs(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos]))
                pos++;
        }

        static void Expect(string s, ref int pos, char c)
        {
            if (pos >= s.Length || s[pos] != c)
                throw new XamlParseException("expected '" + c + "' in markup extension: " + s);
            pos++;
        }
    }
}
