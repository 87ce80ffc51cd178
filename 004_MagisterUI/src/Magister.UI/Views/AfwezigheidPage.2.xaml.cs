/*
 * Builds in code the list cell for one absence entry: a view cell wrapping a two-row grid with a
 * coloured state strip, a period badge, description, date/time and location labels, and seven
 * reason badges. Every visual binds by property path to the cell's binding context, so the row
 * shows whatever item the list assigns to it. Converters come from FindResource, which searches
 * the elements in parentValues before falling back to application resources. CreateRedenLabel
 * stamps out the reason badges so each code gets the same binding pattern.
 */
using Magister.UI.Controls;
using Magister.UI.Views.Base;
using Xamarin.Forms;

namespace Magister.UI.Views
{
    public partial class AfwezigheidPage : BasePage
    {
        private sealed partial class AfwezigheidItemTemplate
        {
            internal object LoadDataTemplate()
            {
                // A new cell and grid are created on each call, so no view instances are shared
                // between rows.
                var cell = new NoClickViewCell();

                var grid = new Grid
                {
                    AutomationId = "AanwezigheidContainer",
                    Padding = new Thickness(0, 4),
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    MinimumHeightRequest = 62
                };
                // A dynamic resource keeps the style tied to its key, so a later change to that
                // resource restyles rows that already exist.
                grid.SetDynamicResource(VisualElement.StyleProperty, "MagisterMasterListViewGridNoClick");

                // Two equal star rows split the height evenly between the heading line and the
                // detail line.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                // Thirteen columns in all: index 0 is a fixed 5-unit strip, 1 and 2 size to
                // content, 3 and 4 share the remaining width, and the loop adds eight
                // content-sized columns at indexes 5 to 12.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                for (int column = 0; column < 8; column++)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                }

                // Spans both rows in column 0 to form a vertical bar coloured from ObjectState; if
                // the resource is missing or not an IValueConverter, the "as" cast yields null and
                // the binding has no converter.
                var stateBox = new BoxView { VerticalOptions = LayoutOptions.Fill };
                Grid.SetColumn(stateBox, 0);
                Grid.SetRow(stateBox, 0);
                Grid.SetRowSpan(stateBox, 2);
                stateBox.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("ObjectState", converter: FindResource("ObjectStateToColorConverter") as IValueConverter));
                grid.Children.Add(stateBox);

                var lesuurLabel = new RoundedBorderLabel
                {
                    AutomationId = "LesuurIcon",
                    Margin = new Thickness(2, 0)
                };
                Grid.SetRow(lesuurLabel, 0);
                Grid.SetColumn(lesuurLabel, 1);
                Grid.SetRowSpan(lesuurLabel, 2);
                // Visibility follows LesuurDisplay while the text shows Lesuur, so the badge can
                // be hidden without clearing its value.
                lesuurLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("LesuurDisplay"));
                lesuurLabel.SetBinding(Label.TextProperty, new Binding("Lesuur"));
                lesuurLabel.SetDynamicResource(VisualElement.StyleProperty, "LesuurRoundedBorderLabel");
                grid.Children.Add(lesuurLabel);

                var omschrijvingLabel = new Label
                {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalTextAlignment = TextAlignment.Start,
                    AutomationId = "OmschrijvingLabel",
                    Margin = new Thickness(2, 0)
                };
                omschrijvingLabel.SetBinding(Label.TextProperty, new Binding("DisplayOmschrijving"));
                Grid.SetRow(omschrijvingLabel, 0);
                // Covers columns 3 to 6 of the top row.
                Grid.SetColumn(omschrijvingLabel, 3);
                Grid.SetColumnSpan(omschrijvingLabel, 4);
                omschrijvingLabel.SetDynamicResource(VisualElement.StyleProperty, "MagisterLabelHeading");
                grid.Children.Add(omschrijvingLabel);

                var datumTijdLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.End,
                    AutomationId = "DatumTijdDisplayLabel",
                    Margin = new Thickness(2, 0)
                };
                datumTijdLabel.SetBinding(Label.TextProperty, new Binding("DatumTijdDisplay"));
                Grid.SetRow(datumTijdLabel, 0);
                // Starts at column 4 and spans eight columns (4 to 11), sharing top-row space with
                // the description; EndAndExpand with End pushes the text to the right and bottom
                // of that area.
                Grid.SetColumn(datumTijdLabel, 4);
                Grid.SetColumnSpan(datumTijdLabel, 8);
                // The Micro named size is resolved for this label when the cell is built.
                datumTijdLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, datumTijdLabel);
                grid.Children.Add(datumTijdLabel);

                var onderwerpLabel = new Label
                {
                    AutomationId = "AfspraakOnderwerpLokatieLabel",
                    VerticalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(2, 0)
                };
                onderwerpLabel.SetBinding(Label.TextProperty, new Binding("AfspraakOnderwerpLokatie"));
                // Sits in the bottom row across the two star columns 3 and 4, left of the badges.
                Grid.SetRow(onderwerpLabel, 1);
                Grid.SetColumn(onderwerpLabel, 3);
                Grid.SetColumnSpan(onderwerpLabel, 2);
                onderwerpLabel.SetDynamicResource(VisualElement.StyleProperty, "MagisterLabelGridDetail");
                grid.Children.Add(onderwerpLabel);

                // Looked up once and shared by all seven badges rather than searched per badge.
                var geoorloofdConverter = FindResource("GeoorloofdBoolToColorConverter") as IValueConverter;
                // Badges fill columns 5 to 11 in this order; the column argument, not the call
                // order, decides placement.
                grid.Children.Add(CreateRedenLabel("AB", 5, "AbsentIcon", geoorloofdConverter));
                grid.Children.Add(CreateRedenLabel("TL", 6, "TLIcon", geoorloofdConverter));
                grid.Children.Add(CreateRedenLabel("ZI", 7, "ZIIcon", geoorloofdConverter));
                grid.Children.Add(CreateRedenLabel("UI", 8, "UIIcon", geoorloofdConverter));
                grid.Children.Add(CreateRedenLabel("VR", 9, "VRIcon", geoorloofdConverter));
                grid.Children.Add(CreateRedenLabel("HV", 10, "HVIcon", geoorloofdConverter));
                grid.Children.Add(CreateRedenLabel("MV", 11, "MVIcon", geoorloofdConverter));

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// For code "ZI": background and border colours both bind to ZIGeoorloofd through the
            /// same converter, told apart by the parameter "Background" or "Border"; visibility
            /// binds to HasZI and text to ZI. Every badge goes in row 1.
            /// </summary>
            private static RoundedBorderLabel CreateRedenLabel(string code, int column, string automationId, IValueConverter geoorloofdConverter)
            {
                var label = new RoundedBorderLabel { AutomationId = automationId };
                label.SetBinding(RoundedBorderLabel.CurvedBackgroundColorProperty,
                    new Binding(code + "Geoorloofd", converter: geoorloofdConverter, converterParameter: "Background"));
                label.SetBinding(RoundedBorderLabel.CurvedBorderColorProperty,
                    new Binding(code + "Geoorloofd", converter: geoorloofdConverter, converterParameter: "Border"));
                Grid.SetRow(label, 1);
                Grid.SetColumn(label, column);
                label.SetBinding(VisualElement.IsVisibleProperty, new Binding("Has" + code));
                label.SetBinding(Label.TextProperty, new Binding(code));
                label.SetDynamicResource(VisualElement.StyleProperty, "RedenRoundedBorderLabel");
                return label;
            }

            /// <summary>
            /// Returns the first match: parentValues is walked in order, and only VisualElement
            /// entries whose Resources contain the key count; failing that, application resources
            /// are tried, and null is returned when neither has the key or there is no current
            /// application.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element
                            && element.Resources != null
                            && element.Resources.TryGetValue(key, out var value))
                        {
                            return value;
                        }
                    }
                }

                if (Application.Current?.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out var appValue))
                {
                    return appValue;
                }

                return null;
            }
        }
    }
}
