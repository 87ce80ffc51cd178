/*
 * Builds a day label from a bound DateTime: the today label, the tomorrow label or the capitalized
 * weekday name. It can then append a colon and lowercase the whole result. Both switches are
 * bindable properties on the converter instance, so every binding that shares one instance gets
 * the same settings.
 */
using DravaRel.Utils;
using DravaRel.Utils.Services;
using DravaRel.ViewModels.Localization;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class DateTimeToVandaagTomorrowDayFormatStringConverter : BindableObject, IValueConverter
    {
        /// <summary>
        /// Has no default value, so it starts false and no colon is added unless it is set.
        /// </summary>
        public static readonly BindableProperty UseColonProperty = BindableProperty.Create("UseColon", typeof(bool), typeof(DateTimeToVandaagTomorrowDayFormatStringConverter));
        /// <summary>
        /// Defaults to true; when set to false, ToLower runs on the whole label, colon included,
        /// which undoes the raised first letter of weekday names.
        /// </summary>
        public static readonly BindableProperty IsCapitalizedProperty = BindableProperty.Create("IsCapitalized", typeof(bool), typeof(DateTimeToVandaagTomorrowDayFormatStringConverter), true);

        public bool UseColon
        {
            get { return (bool)GetValue(UseColonProperty); }
            set { SetValue(UseColonProperty, value); }
        }

        public bool IsCapitalized
        {
            get { return (bool)GetValue(IsCapitalizedProperty); }
            set { SetValue(IsCapitalizedProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime valueDate = ((DateTime)value).Date;

            // ToString("dddd") is given no provider, so the weekday name follows the current
            // thread culture, while FirstCharToUpper receives the binding culture.
            string result = (valueDate == AppDateTime.Today
                ? AppResources.TodayLabel
                : valueDate == AppDateTime.Today.AddDays(1) ? AppResources.TomorrowLabel : valueDate.ToString("dddd").FirstCharToUpper(culture)) + (UseColon ? ":" : string.Empty);

            if (!IsCapitalized)
            {
                result = result.ToLower();
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
