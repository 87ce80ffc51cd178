/*
 * Builds, in code, the list cell that shows one Kans entry of a test result: a fixed-height grid
 * whose three rows hold the Kans number, the grade and a note shown when the grade does not count.
 * Every color in the cell follows the bound item's IsCurrent through converters, so the current
 * entry looks different from the others. Widths, colors and converters come from FindResource,
 * which prefers resources on the parent elements over the application's, while visible texts come
 * from Translate.
 */
using DravaRel.Views.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Pages
{
    public partial class ToetsResultaatInvoerenPage : ContentPage
    {
        private sealed partial class KansResultaatCell
        {
            internal object LoadDataTemplate()
            {
                // The fixed rows are 22 and 19 units and the star row takes the rest, so with
                // HeightRequest 64 and RowSpacing 0 the middle grade row gets 64 − 22 − 19 = 23
                // units. The single column's width comes from a shared resource, so every cell
                // built here has the same width.
                var grid = new Grid
                {
                    AutomationId = "Kans",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 64,
                    RowSpacing = 0,
                    RowDefinitions = { new RowDefinition { Height = new GridLength(22) }, new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }, new RowDefinition { Height = new GridLength(19) } },
                    ColumnDefinitions = { new ColumnDefinition { Width = (GridLength)FindResource("KansResultaatWidth") } }
                };
                grid.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("IsCurrent", converter: (IValueConverter)FindResource("CurrentKansBackgroundColor")));

                var kansLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.End
                };
                Grid.SetRow(kansLabel, 0);
                // The translated ChanceLabel text serves as the format string, so its placeholder
                // receives Volgnummer, the item's sequence number.
                kansLabel.SetBinding(Label.TextProperty,
                    new Binding("Volgnummer", stringFormat: Translate("ChanceLabel")));
                kansLabel.SetBinding(Label.TextColorProperty,
                    new Binding("IsCurrent", converter: (IValueConverter)FindResource("CurrentKansTitleColor")));
                grid.Children.Add(kansLabel);

                var cijferLabel = new Label
                {
                    AutomationId = "Cijfer",
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(cijferLabel, 1);
                // Cijfer.Waarde passes through the dash converter; if the path cannot be resolved,
                // for example when Cijfer is null, the binding shows the translated dash text from
                // FallbackValue instead.
                cijferLabel.SetBinding(Label.TextProperty,
                    new Binding("Cijfer.Waarde", converter: (IValueConverter)FindResource("DashPlaceholderConverter"))
                    {
                        FallbackValue = Translate("DashLabel")
                    });
                cijferLabel.SetBinding(Label.TextColorProperty,
                    new Binding("IsCurrent", converter: (IValueConverter)FindResource("CurrentKansTextColor")));
                grid.Children.Add(cijferLabel);

                var teltNietMeeLabel = new Label
                {
                    Text = Translate("TeltNietMeeLabel"),
                    FontSize = 10,
                    HorizontalOptions = LayoutOptions.Center
                };
                Grid.SetRow(teltNietMeeLabel, 2);
                teltNietMeeLabel.SetBinding(Label.TextColorProperty,
                    new Binding("IsCurrent", converter: (IValueConverter)FindResource("CurrentKansTextColor")));
                // The negation converter makes this note visible only when Cijfer.TeltMee is
                // false.
                teltNietMeeLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Cijfer.TeltMee", converter: (IValueConverter)FindResource("BoolNegationConverter"))
                    {
                        FallbackValue = "False"
                    });
                teltNietMeeLabel.VerticalTextAlignment = TextAlignment.Start;
                grid.Children.Add(teltNietMeeLabel);

                // The grid becomes the View of a ViewCell, which is the cell type a list template
                // returns.
                return new ViewCell { View = grid };
            }

            private static string Translate(string key)
            {
                // Calls the translation markup extension directly, with a null service provider,
                // to turn a key into text without XAML.
                return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
            }

            /// <summary>
            /// Checks the entries of parentValues in order and returns the value from the first
            /// VisualElement whose Resources contain the key, skipping entries that are not
            /// VisualElements. If parentValues is null or nothing matches, it reads the key from
            /// Application.Current.Resources.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }
                return Application.Current.Resources[key];
            }
        }
    }
}
