/*
 * Builds a debug settings page bound to a shared view model, then uses reflection over
 * Extension.Colors to add one swatch per public Color field to the colors container from XAML.
 */
using System;
using Magister.Core;
using DravaRel.ViewModels;
using Xamarin.Forms;
using Magister.UI.Views.Base;

namespace Magister.UI.Views
{
    public partial class DebugSettingsPage : BasePage
    {
        public DebugSettingsPage()
        {
            BindingContext = ViewModelLocator.DebugSettingsViewModel;
            // UpdateColors must run after this call, because it fills the colors container that
            // this call creates.
            InitializeComponent();
            UpdateColors();
        }

        void UpdateColors()
        {
            var colorType = typeof(Extension.Colors);
            foreach (var prop in colorType.GetFields())
            {
                // A null target reads a static field's value.
                var value = prop.GetValue(null);
                // Fields of any other type get no swatch.
                if (!(value is Color col)) continue;
                var layout = new StackLayout
                {
                    Margin = new Thickness(4)
                    , Spacing = 2
                    , Padding = new Thickness(8)
                };
                var labelOfColor = new Label
                {
                    HorizontalOptions = LayoutOptions.Center
                    , VerticalOptions = LayoutOptions.Center
                    , Text = prop.Name
                    , FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) * 0.6
                };
                var colorBox = new ContentView
                {
                    WidthRequest = 64
                    , HeightRequest = 48
                    , BackgroundColor = col
                    , Margin = new Thickness(2)
                };
                // The box is added first, so each name appears beneath its color.
                layout.Children.Add(colorBox);
                layout.Children.Add(labelOfColor);
                colors.Children.Add(layout);
                // Each color is also written to the console.
                Console.WriteLine(col);
            }
        }
    }
}
