/*
 * Selects one of three bindable icon strings from a bound double progress value. At or below zero
 * it returns the start icon, strictly between zero and one the in-progress icon, and one or more
 * the done icon. For example, 0.5 gives InProgressIcon and 1.2 gives DoneIcon.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class ProgressToIconConverter : BindableObject, IValueConverter
    {

        public ProgressToIconConverter()
        {
        }


        /// <summary>
        /// None of the three has a default, so a stage whose icon is unset returns null.
        /// </summary>
        public static readonly BindableProperty StartIconProperty = BindableProperty.Create("StartIcon", typeof(string), typeof(ProgressToIconConverter));
        public static readonly BindableProperty InProgressIconProperty = BindableProperty.Create("InProgressIcon", typeof(string), typeof(ProgressToIconConverter));
        public static readonly BindableProperty DoneIconProperty = BindableProperty.Create("DoneIcon", typeof(string), typeof(ProgressToIconConverter));

        public string StartIcon
        {
            get { return (string)GetValue(StartIconProperty); }
            set { SetValue(StartIconProperty, value); }
        }
        public string InProgressIcon
        {
            get { return (string)GetValue(InProgressIconProperty); }
            set { SetValue(InProgressIconProperty, value); }
        }
        public string DoneIcon
        {
            get { return (string)GetValue(DoneIconProperty); }
            set { SetValue(DoneIconProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed double qualifies; an int or float progress, or null, returns null.
            if (!(value is double progress)) return null;
            if (progress <= 0) return StartIcon;
            // NaN fails both comparisons and so yields DoneIcon.
            if (progress < 1) return InProgressIcon;
            return DoneIcon;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
