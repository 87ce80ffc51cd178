/*
 * Formats a DateTime as a status text. It uses the localized "today" label when the date is
 * AppDateTime.Today, and otherwise the "on" label followed by the day and month. Values that are
 * not a DateTime give empty text.
 */
using System;
using System.Globalization;
using DravaRel.ViewModels.Localization;
using DravaRel.Utils.Services;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
	public class VerantwoordStatusConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is DateTime v)
			{
			    // Only the date part is compared, so any time on today's date counts. A 5 March
			    // value on another day prints "<label> 5 March", because d MMMM gives the day
			    // number and the full month name.
			    return v.Date == AppDateTime.Today
			        ? AppResources.VandaagVerantwoordLabel
			        : string.Format("{0} {1:d MMMM}", AppResources.VerantwoordOpLabel, v);
            }
            return string.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
