/*
 * Renders a GlobaleTijdwens either as a color or as text, and chooses the output from the
 * binding's target type rather than from a parameter.
 */
using System;
using System.Globalization;
using Magister.Api.Model.Ouderavonden;
using Magister.Core;
using Magister.Core.Extension;
using Magister.UI.Extension;
using Xamarin.Forms;

namespace Magister.UI.Converter
{
    public class GlobaleTijdwensConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var tijdwens = (GlobaleTijdwens) value;

            if (targetType == typeof(Color))
                return ToColor(tijdwens);

            if (targetType == typeof(string))
                return tijdwens.Formatted();

            // The target type must match exactly, so a target of object, for example, is rejected
            // with the type named in the message.
            throw new ArgumentException($"Unsupported {nameof(GlobaleTijdwensConverter)} targetType: {targetType}");
        }

        private Color ToColor(GlobaleTijdwens tijdwens)
        {
            // GeenVoorkeur is shown in grey and every other value in the primary color.
            return tijdwens == GlobaleTijdwens.GeenVoorkeur
                ? Colors.Grey600
                : Colors.PrimaryDefault;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
