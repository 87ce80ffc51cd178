/*
 * Bindable converter from a nullable bool to one of three strings. TrueString is used for true,
 * FalseString for false and DefaultString for null. All three are bindable properties with a null
 * default, so an unset one makes Convert return null. ConvertBack only recognises TrueString, so
 * the null state is lost on the way back.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Magister.UI.Converter
{
    public class BoolToStringConverter : BindableObject, IValueConverter
    {
        public BoolToStringConverter()
        {
        }

        public BoolToStringConverter(string trueString, string falseString, string defaultString)
        {
            TrueString = trueString;
            FalseString = falseString;
            DefaultString = defaultString;
        }

        /// <summary>
        /// All three strings default to null until they are set or bound.
        /// </summary>
        public static readonly BindableProperty TrueStringProperty = BindableProperty.Create("TrueString", typeof(string), typeof(BoolToStringConverter), null, BindingMode.OneWay);

        public static readonly BindableProperty FalseStringProperty = BindableProperty.Create("FalseString", typeof(string), typeof(BoolToStringConverter), null, BindingMode.OneWay);

        public static readonly BindableProperty DefaultStringProperty = BindableProperty.Create("DefaultString", typeof(string), typeof(BoolToStringConverter), null, BindingMode.OneWay);

        public string TrueString
        {
            set => SetValue(TrueStringProperty, value);
            get => (string)GetValue(TrueStringProperty);
        }

        public string FalseString
        {
            set => SetValue(FalseStringProperty, value);
            get => (string)GetValue(FalseStringProperty);
        }
        public string DefaultString
        {
            set => SetValue(DefaultStringProperty, value);
            get => (string)GetValue(DefaultStringProperty);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null is handled before the unboxing cast. Any non-bool, non-null value still throws
            // on that cast.
            if (value == null) return DefaultString;

            return (bool)value ? TrueString : FalseString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only an exact, case-sensitive match with TrueString gives true. FalseString,
            // DefaultString, null and non-string values all give false. When TrueString equals
            // FalseString, both convert back to true.
            return value is string valAsString && valAsString == TrueString;
        }
    }
}
