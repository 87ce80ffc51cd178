/*
 * XAML markup extensions that choose a value when the markup is evaluated. The AppTheme ones
 * choose by the application's requested OS theme, and the OnPlatform ones choose by the runtime
 * platform. The empty subclasses fix T to Color, Style, double or Thickness so that XAML can name
 * a concrete extension.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Extension
{
    public abstract class AppThemeExtension<T> : IMarkupExtension<T>
    {
        public T Light { get; set; }

        public T Dark { get; set; }

        /// <summary>
        /// The theme is read only when the value is provided, so a later OS theme switch does not
        /// change a value already assigned; with no current Application, Light is used.
        /// </summary>
        public T ProvideValue(IServiceProvider serviceProvider) =>
            Application.Current?.RequestedTheme == OSAppTheme.Dark ? Dark : Light;

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public class AppThemeColorExtension : AppThemeExtension<Color>
    {
    }

    public class AppThemeStyleExtension : AppThemeExtension<Style>
    {
    }

    public abstract class OnPlatformExtension<T> : IMarkupExtension<T> where T : struct
    {
        public T Default { get; set; }

        /// <summary>
        /// Nullable backing fields record whether iOS or Android was set explicitly; the where T :
        /// struct constraint is what permits T?.
        /// </summary>
        private T? ios, android;

        public T iOS { get => ios ?? Default; set => ios = value; }

        public T Android { get => android ?? Default; set => android = value; }

        /// <summary>
        /// Platforms other than iOS and Android get Default; for example, Default 8 with iOS 12
        /// gives 12 on iOS and 8 on Android, because Android was never set.
        /// </summary>
        public T ProvideValue(IServiceProvider serviceProvider) =>
            Device.RuntimePlatform == Device.iOS ? iOS : Device.RuntimePlatform == Device.Android ? Android : Default;

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public class OnPlatformDoubleExtension : OnPlatformExtension<double>
    {
    }

    public class OnPlatformThicknessExtension : OnPlatformExtension<Thickness>
    {
    }
}
