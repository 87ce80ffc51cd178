/*
 * Converter, usable inline as a markup extension, that translates a bound value through
 * AppResources. Enum values get a type-qualified key.
 */
using System;
using System.Globalization;
using DravaRel.ViewModels.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Localization
{
    public class TranslationConverter : IValueConverter, IMarkupExtension<IValueConverter>
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            // An enum key is its type name, an underscore and its value name. For example,
            // AfspraakType.Roostervrij looks up "AfspraakType_Roostervrij", and other values use
            // their ToString text.
            var key = value is Enum ? value.GetType().Name + "_" + value : value.ToString();
            // A missing resource falls back to the value's plain text, not the constructed key.
            return AppResources.ResourceManager.GetString(key, AppResources.Culture) ?? value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();

        /// <summary>
        /// Returns itself, so XAML can use the converter directly without declaring it as a
        /// resource first.
        /// </summary>
        public IValueConverter ProvideValue(IServiceProvider serviceProvider) => this;

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => this;
    }
}
