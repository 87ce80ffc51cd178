// Stands in for Xamarin.Forms (XAML): the attributes, options and exception of Xamarin.Forms.Xaml.
using System;
using System.Xml;

namespace Xamarin.Forms.Xaml
{
    [Flags]
    public enum XamlCompilationOptions
    {
        Skip = 1 << 0,
        Compile = 1 << 1
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions)
        {
            XamlCompilationOptions = xamlCompilationOptions;
        }

        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class XamlFilePathAttribute : Attribute
    {
        /// <summary>
        /// Xamarin.Forms marks this parameter with CallerFilePath so the compiler fills in the
        /// source path; this stub has no such attribute, so a bare use leaves FilePath empty.
        /// </summary>
        public XamlFilePathAttribute(string filePath = "")
        {
            FilePath = filePath;
        }

        public string FilePath { get; }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message, string file = null, IXmlLineInfo lineInfo = null, Exception innerException = null)
            : base(Format(message, file, lineInfo), innerException)
        {
            XamlFile = file;
            if (lineInfo != null && lineInfo.HasLineInfo())
            {
                LineNumber = lineInfo.LineNumber;
                LinePosition = lineInfo.LinePosition;
            }
        }

        public string XamlFile { get; }
        public int LineNumber { get; }
        public int LinePosition { get; }

        static string Format(string message, string file, IXmlLineInfo lineInfo)
        {
            var where = file ?? "XAML";
            if (lineInfo != null && lineInfo.HasLineInfo())
                where += "(" + lineInfo.LineNumber + "," + lineInfo.LinePosition + ")";
            return where + ": " + message;
        }
    }
}
