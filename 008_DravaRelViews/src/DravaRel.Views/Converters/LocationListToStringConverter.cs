/*
 * Joins a bound collection of Locatie into one line of each location's CodeOrOmschrijving
 * separated by ", ". An empty collection, null or any other type gives an empty string.
 */
using DravaRel.Models.Entities.Agenda;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class LocationListToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IEnumerable<Locatie> list)
            {
                return string.Join(", ", list.Select(l => l.CodeOrOmschrijving));
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
