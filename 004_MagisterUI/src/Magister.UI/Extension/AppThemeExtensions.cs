using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Extension
{
    public class AppThemeColorExtension : IMarkupExtension<Color>
    {
        public Color Light { get; set; }

        public Color Dark { get; set; }

        public Color ProvideValue(IServiceProvider serviceProvider) =>
            Application.Current?.RequestedTheme == OSAppTheme.Dark ? Dark : Light;

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public class AppThemeStyleExtension : IMarkupExtension<Style>
    {
        public Style Light { get; set; }

        public Style Dark { get; set; }

        public Style ProvideValue(IServiceProvider serviceProvider) =>
            Application.Current?.RequestedTheme == OSAppTheme.Dark ? Dark : Light;

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public class OnPlatformDoubleExtension : IMarkupExtension<double>
    {
        public double Default { get; set; }

        private double? ios, android;

        public double iOS { get => ios ?? Default; set => ios = value; }

        public double Android { get => android ?? Default; set => android = value; }

        public double ProvideValue(IServiceProvider serviceProvider) =>
            Device.RuntimePlatform == Device.iOS ? iOS : Device.RuntimePlatform == Device.Android ? Android : Default;

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public class OnPlatformThicknessExtension : IMarkupExtension<Thickness>
    {
        public Thickness Default { get; set; }

        private Thickness? ios, android;

        public Thickness iOS { get => ios ?? Default; set => ios = value; }

        public Thickness Android { get => android ?? Default; set => android = value; }

        public Thickness ProvideValue(IServiceProvider serviceProvider) =>
            Device.RuntimePlatform == Device.iOS ? iOS : Device.RuntimePlatform == Device.Android ? Android : Default;

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
