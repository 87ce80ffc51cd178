/*
 * Value converter that chooses the name text for a Bericht row. When the MapId equals the constant
 * below it shows DisplayOntvangers, otherwise Afzender.VolledigeNaam. Any value that is not a
 * Bericht yields an empty string.
 */
using Magister.Api.Model;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Magister.UI.Converter
{
	public class AfzenderOfOntvangerConverter : IValueConverter
	{
		/// <summary>
		/// MapId value that switches Convert to the DisplayOntvangers branch.
		/// </summary>
		private const int VERZONDENITEMS_MAPID = 2;

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
            if (value is Bericht bericht)
			{
				var afzenderOfOntvangers = bericht.MapId == VERZONDENITEMS_MAPID 
					? bericht.DisplayOntvangers 
                    : (bericht.Afzender?.VolledigeNaam);
				return afzenderOfOntvangers;
			}
			return string.Empty;
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}



}
