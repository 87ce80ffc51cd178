/*
 * Turns a MIME content type into a short upper-case file-type label. Office document types are
 * folded into DOCX, XLSX or PPTX.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class ContentTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Parameters after ';' are dropped, so "text/plain; charset=utf-8" becomes
            // "text/plain". A null value or non-string gives an empty result.
            var contentType = (value as string)?.Split(';')[0].Trim();
            if (string.IsNullOrEmpty(contentType)) return string.Empty;
            // If there is no '/', IndexOf returns -1 and the whole string is kept as the subtype.
            var subtype = contentType.Substring(contentType.IndexOf('/') + 1);
            if (subtype.Contains("wordprocessingml") || subtype == "msword") return "DOCX";
            if (subtype.Contains("spreadsheetml") || subtype == "vnd.ms-excel") return "XLSX";
            if (subtype.Contains("presentationml") || subtype == "vnd.ms-powerpoint") return "PPTX";
            if (subtype == "plain") return "TXT";
            // The fallback keeps the part after the last '.', '-' or '+'. So "application/pdf"
            // gives "PDF", and "image/svg+xml" gives "XML".
            return subtype.Substring(subtype.LastIndexOfAny(new[] { '.', '-', '+' }) + 1).ToUpperInvariant();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
