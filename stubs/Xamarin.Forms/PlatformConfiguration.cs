// Stand-in for Xamarin.Forms (not served): the platform-specific attached properties the app sets.
using Xamarin.Forms;

namespace Xamarin.Forms.PlatformConfiguration
{
    /// <summary>
    /// Declares the platform marker types and the attached properties for Android tab bars, Android
    /// elevation and the iOS safe area, read and written through static get and set pairs; unlike
    /// Xamarin.Forms it offers only the BindableObject overloads, not the fluent
    /// On&lt;Android&gt;() extension methods.
    /// </summary>
    public sealed class Android : IConfigPlatform { }
    public sealed class iOS : IConfigPlatform { }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    public enum WindowSoftInputModeAdjust { Pan, Resize, Unspecified }
    public enum ToolbarPlacement { Default, Top, Bottom }

    public static class TabbedPage
    {
        public static readonly BindableProperty ToolbarPlacementProperty = BindableProperty.CreateAttached("ToolbarPlacement", typeof(ToolbarPlacement), typeof(TabbedPage), ToolbarPlacement.Top);
        public static readonly BindableProperty BarSelectedItemColorProperty = BindableProperty.CreateAttached("BarSelectedItemColor", typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty IsSwipePagingEnabledProperty = BindableProperty.CreateAttached("IsSwipePagingEnabled", typeof(bool), typeof(TabbedPage), true);

        public static ToolbarPlacement GetToolbarPlacement(BindableObject element) => (ToolbarPlacement)element.GetValue(ToolbarPlacementProperty);
        public static void SetToolbarPlacement(BindableObject element, ToolbarPlacement value) => element.SetValue(ToolbarPlacementProperty, value);
        public static Color GetBarSelectedItemColor(BindableObject element) => (Color)element.GetValue(BarSelectedItemColorProperty);
        public static void SetBarSelectedItemColor(BindableObject element, Color value) => element.SetValue(BarSelectedItemColorProperty, value);
        public static bool GetIsSwipePagingEnabled(BindableObject element) => (bool)element.GetValue(IsSwipePagingEnabledProperty);
        public static void SetIsSwipePagingEnabled(BindableObject element, bool value) => element.SetValue(IsSwipePagingEnabledProperty, value);
    }

    public static class VisualElement
    {
        public static readonly BindableProperty ElevationProperty = BindableProperty.CreateAttached("Elevation", typeof(float?), typeof(VisualElement), null);

        public static float? GetElevation(Xamarin.Forms.VisualElement element) => (float?)element.GetValue(ElevationProperty);
        public static void SetElevation(Xamarin.Forms.VisualElement element, float? value) => element.SetValue(ElevationProperty, value);
    }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    public static class Page
    {
        public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.CreateAttached("UseSafeArea", typeof(bool), typeof(Page), false);

        public static bool GetUseSafeArea(BindableObject element) => (bool)element.GetValue(UseSafeAreaProperty);
        public static void SetUseSafeArea(BindableObject element, bool value) => element.SetValue(UseSafeAreaProperty, value);
    }
}
