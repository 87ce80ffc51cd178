/*
 * Converts a bool into either a color or an icon glyph, and the binding's target type decides
 * which. A Color target gets SuccessDefault for true and Grey50 for false. A string target gets
 * Check for true and Arrow for false.
 */
using Magister.UI.Extension;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Magister.UI.Converter
{
    public class BoolToCheckedCheckboxArrowConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
            // The target type must match exactly. Any other type, including object, falls through
            // to the ArgumentException at the end.
            if(targetType == typeof(Color))
            {
        		if ((bool)value)
				{
					return Colors.SuccessDefault;
				}
				else
				{
					return Colors.Grey50;
				}
            }
            else if (targetType == typeof(string))
            {
                if(!((bool)value))
                {
                    return Icons.Arrow;
                }
                return Icons.Check;
            }
            // Thrown for every target type other than Color or string, before the value is even
            // read.
            throw new ArgumentException($"Unsupported {nameof(BoolToCheckedCheckboxArrowConverter)} targetType: {targetType}");
		}

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
    }
}
