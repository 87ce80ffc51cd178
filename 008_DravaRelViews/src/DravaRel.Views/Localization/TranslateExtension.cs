/*
 * XAML markup extension that looks up Text as a resource key in AppResources for the current
 * AppResources culture.
 */
using System;
using DravaRel.ViewModels.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Localization
{
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension<string>
    {
        public string Text { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider) => Translate(Text);

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);

        /// <summary>
        /// A null or empty key gives an empty string. A key with no resource entry is returned as
        /// is, so untranslated text stays readable.
        /// </summary>
        internal static string Translate(string key) =>
            string.IsNullOrEmpty(key) ? string.Empty : AppResources.ResourceManager.GetString(key, AppResources.Culture) ?? key;
    }
}
