/*
 * XAML markup extension that returns a public static Color field of the Colors class, looked up by
 * name through reflection.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.ViewModels.Extensions
{
    /// <summary>
    /// ContentProperty lets the colour name be written without the Name= prefix.
    /// </summary>
    [ContentProperty(nameof(Name))]
    public class ColorsExtension : IMarkupExtension<Color>
    {
        public string Name { get; set; }

        /// <summary>
        /// GetField finds only fields, not properties; an unknown name throws ArgumentException.
        /// </summary>
        public Color ProvideValue(IServiceProvider serviceProvider)
            => (Color)(typeof(Colors).GetField(Name)?.GetValue(null)
                ?? throw new ArgumentException($"Onbekende kleur '{Name}'", nameof(Name)));

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
