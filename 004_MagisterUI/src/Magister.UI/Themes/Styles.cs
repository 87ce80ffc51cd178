/*
 * Sets up the application's shared resources by adding five value converters under string keys and
 * merging the Magister and DravaRel style dictionaries into Application.Current.Resources. It also
 * reads theme colors back from those resources, using each property's own name as the key.
 */
using Magister.UI.TemplateSelectors;
using Xamarin.Forms;
using Magister.UI.Converter;

namespace Magister.UI.Themes
{
    public static class Styles
    {
        /// <summary>
        /// Initialises the styling
        /// </summary>
        public static void Init()
        {
            // Application.Current must already exist when Init runs.
            ResourceDictionary resources = Application.Current.Resources;

            // Add throws ArgumentException if a key already exists, so Init can run only once per
            // application.
            resources.Add("DateTimeToCurrentColorConverter", new DateTimeToCurrentColorConverter());
            resources.Add("DateTimeToCurrentBoldConverter", new DateTimeToCurrentBoldConverter());
            resources.Add("EqualsToBoolConverter", new EqualsToBoolConverter());
            resources.Add("DateTimeToDayStringConverter", new DateTimeToDayStringConverter());
            resources.Add("SelectedDayToCurrentColorConverter", new SelectedDayToCurrentColorConverter());

            resources.MergedDictionaries.Add(new MagisterLoStyle());
            resources.MergedDictionaries.Add(new DravaRel.Views.Styles());
        }

        internal static Color GetThemeColorFromString(string colorString)
        {
            // A missing key throws KeyNotFoundException, and a resource that is not a Color throws
            // InvalidCastException.
            return (Color) Application.Current.Resources[colorString];
        }

        /// <summary>
        /// nameof makes the property name the resource key, so renaming the property changes which
        /// resource is read.
        /// </summary>
        internal static Color NoConnectionLabelTextColor => GetThemeColorFromString(nameof(NoConnectionLabelTextColor));

        internal static Color DefaultConnectivityLabelTextColor => GetThemeColorFromString(nameof(DefaultConnectivityLabelTextColor));

        internal static Color DefaultLinkColor => GetThemeColorFromString(nameof(DefaultLinkColor));
    }
}
