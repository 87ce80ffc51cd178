/*
 * Builds, in code, the cell for the PersoneelSelectie row: a CustomSelectedColorViewCell wrapping
 * a grid that holds a check icon, two text rows bound to the item and a trailing next icon.
 * Tapping anywhere on the grid runs the bound NavigateToPersoneelKeuzeCommand. The check icon's
 * colour converter is the only static resource it needs. FindStaticResource finds it by searching
 * parentValues before the application's resources, and throws when neither has the key.
 */
using System.Collections.Generic;
using Magister.UI.Controls;
using Magister.UI.Extension;
using Xamarin.Forms;

namespace Magister.UI.Views.Ouderavonden
{
    public partial class OuderavondView : ScrollView
    {
        private sealed partial class PersoneelSelectieTemplate
        {
            internal object LoadDataTemplate()
            {
                var cell = new CustomSelectedColorViewCell();
                // Uses a dynamic resource, so the selection colour follows later changes to
                // MainMenuSelectionColor.
                cell.SetDynamicResource(CustomSelectedColorViewCell.BackgroundColorProperty, "MainMenuSelectionColor");

                // Column 0 is fixed at 48 units for the check icon, column 1 takes the remaining
                // width for the text, and column 2 sizes to the next icon. Row 0 sizes to the
                // heading and row 1 takes what is left.
                var grid = new Grid
                {
                    AutomationId = "PersoneelSelectieGrid",
                    HorizontalOptions = LayoutOptions.Fill,
                    Margin = new Thickness(8),
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Star }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(48) },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };

                var tapGestureRecognizer = new TapGestureRecognizer();
                // The path resolves against the cell's binding context, so the bound item must
                // expose this command.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("NavigateToPersoneelKeuzeCommand"));
                grid.GestureRecognizers.Add(tapGestureRecognizer);

                var checkIcon = new CustomIconLabel();
                Grid.SetRowSpan(checkIcon, 2);
                Grid.SetColumn(checkIcon, 0);
                checkIcon.FontSize = Device.GetNamedSize(NamedSize.Large, checkIcon);
                checkIcon.VerticalOptions = LayoutOptions.Center;
                checkIcon.HorizontalOptions = LayoutOptions.Center;
                checkIcon.Text = Icons.Check;
                // The glyph is always the check; only its colour changes, derived from
                // PersoneelKeuzeGemaakt through the converter. If FindStaticResource cannot find
                // that converter, this method throws.
                checkIcon.SetBinding(Label.TextColorProperty, new Binding("PersoneelKeuzeGemaakt",
                    converter: (IValueConverter)FindStaticResource("BoolToCheckedCheckboxArrowConverter")));
                grid.Children.Add(checkIcon);

                var kindLabel = new Label();
                Grid.SetRow(kindLabel, 0);
                Grid.SetColumn(kindLabel, 1);
                // With Kindnaam "Sam" the heading reads "Sam - DOCENTEN".
                kindLabel.SetBinding(Label.TextProperty, new Binding("Kindnaam", stringFormat: "{0} - DOCENTEN"));
                kindLabel.SetDynamicResource(VisualElement.StyleProperty, "MagisterLabelHeadingDetail");
                kindLabel.FontAttributes = FontAttributes.Bold;
                kindLabel.AutomationId = "PersoneelSelectieKindLabel";
                grid.Children.Add(kindLabel);

                var omschrijvingLabel = new Label();
                Grid.SetRow(omschrijvingLabel, 1);
                Grid.SetColumn(omschrijvingLabel, 1);
                omschrijvingLabel.SetBinding(Label.TextProperty, new Binding("KeuzeOmschrijving"));
                // Long descriptions are cut off at the end rather than wrapped.
                omschrijvingLabel.LineBreakMode = LineBreakMode.TailTruncation;
                omschrijvingLabel.AutomationId = "PersoneelSelectieOmschrijvingLabel";
                grid.Children.Add(omschrijvingLabel);

                var nextIcon = new RegularIconLabel();
                nextIcon.Text = Icons.Next;
                Grid.SetRowSpan(nextIcon, 2);
                Grid.SetColumn(nextIcon, 2);
                nextIcon.VerticalTextAlignment = TextAlignment.Center;
                grid.Children.Add(nextIcon);

                var container = new ContentView { Content = grid };
                cell.View = container;
                return cell;
            }

            private object FindStaticResource(string key)
            {
                if (parentValues != null)
                {
                    // The first entry of parentValues that holds the key wins over later entries
                    // and over application resources. Entries that are not a VisualElement, or
                    // that have no Resources, are skipped.
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null
                            && element.Resources.TryGetValue(key, out var value))
                        {
                            return value;
                        }
                    }
                }

                if (Application.Current?.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out var applicationValue))
                {
                    return applicationValue;
                }

                // Reached only when neither parentValues nor the application resources contain the
                // key.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
