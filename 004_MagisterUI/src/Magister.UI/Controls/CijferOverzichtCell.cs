/*
 * Builds a list cell showing a subject's grades in a grid of four columns and two rows. A 5-unit
 * leading column comes first, then a star column with the description above the column header or
 * name, then a 60-unit latest-grade block, then an average block whose width is bound. All content
 * comes from bindings against the cell's BindingContext, and converters choose text and background
 * colors from the grade objects. The constructor loads theme styles into fields before calling the
 * Create methods, because those methods read the fields.
 */
using Magister.UI.Converter;
using Magister.UI.Themes;
using Xamarin.Forms;

namespace Magister.UI.Controls
{
    public class CijferOverzichtCell: CustomSelectedColorViewCell
	{
		/// <summary>
		/// TryGetValue leaves a field null when the key is missing, and casting null to Style gives
		/// a view with no style instead of an exception.
		/// </summary>
		object masterListViewGridStyle, labelHeadingStyle,
			labelGridDetailStyle;

		public CijferOverzichtCell()
		{
			Application.Current.Resources.TryGetValue("MagisterMasterListViewGrid", out masterListViewGridStyle);
			Application.Current.Resources.TryGetValue("MagisterLabelHeading", out labelHeadingStyle);
			Application.Current.Resources.TryGetValue("MagisterLabelGridDetail", out labelGridDetailStyle);

			var grid = CreateGrid();
			var omschrijvingLabel = CreateOmschrijvingLabel();
			var kolomKopOfNaamLabel = CreateKolomKopOfNaamLabel();
			var laatsteCijferCV = CreateLaatsteCijferStrView();

			var gemiddeldeCijferCV = CreateGemiddeldeCijferStrView();

			// NOTE: Child -> Column, Row
			grid.Children.Add(omschrijvingLabel, 1, 0);
			// The description and the header/name text share column 1, one row each.
			grid.Children.Add(kolomKopOfNaamLabel, 1, 1);
			grid.Children.Add(laatsteCijferCV, 2, 0);
			// The grade blocks span both rows so their backgrounds fill the full cell height.
			Grid.SetRowSpan(laatsteCijferCV, 2);
			grid.Children.Add(gemiddeldeCijferCV, 3, 0);
			Grid.SetRowSpan(gemiddeldeCijferCV, 2);

			View = grid;

			BackgroundColor = Styles.GetThemeColorFromString("MainMenuSelectionColor");
		}

		Grid CreateGrid()
		{
			Grid grid = new Grid
			{
				Style = (Style)masterListViewGridStyle,
				RowSpacing = 0,
				ColumnSpacing = 0,
				AutomationId = "VakCijfersGrid"
			};
			// Column 0 is 5 units wide and receives no children in this cell.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Absolute) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) });
			// The 60-unit width applies only until the binding to GemiddeldeKolomBreedte supplies
			// a value from the BindingContext.
			var gridColumn = new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) };
			gridColumn.SetBinding(ColumnDefinition.WidthProperty, "GemiddeldeKolomBreedte");
			grid.ColumnDefinitions.Add(gridColumn);
			// The two star rows split the height equally between the description line and the
			// header line.
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			return grid;
		}

		Label CreateOmschrijvingLabel()
		{
			Application.Current.Resources.TryGetValue("MagisterLabelHeading", out var style);
			var label = new Label
			{
				AutomationId = "VakNaamLabel",
				Style = (Style)labelHeadingStyle
			};
			label.SetBinding(Label.TextProperty, "Vak.Omschrijving");
			return label;
		}

		Label CreateKolomKopOfNaamLabel()
		{
			Label label = new Label
			{
				AutomationId = "KolomKopOfNaamLabel",
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				Style = (Style)labelGridDetailStyle
			};
			label.SetBinding(Label.TextProperty, "LaatsteCijfer.DisplayKolomKopOfNaam");
			return label;
		}

		/// <summary>
		/// The grade text and its entry date are stacked with 2 units between them, and the
		/// surrounding ContentView carries a background color derived from the grade.
		/// </summary>
		ContentView CreateLaatsteCijferStrView()
		{
			StackLayout contentStackLayout = new StackLayout
			{
				Spacing = 2,
				Padding = 8,
				VerticalOptions = LayoutOptions.Center
			};
			contentStackLayout.Children.Add(CreateLaatsteCijferStrLabel());
			contentStackLayout.Children.Add(CreateLaatsteCijferInvoerdatumLabel());

			ContentView result = new ContentView
			{
				Content = contentStackLayout,
				VerticalOptions = LayoutOptions.Fill,
				Padding = new Thickness(0)
			};
			// The binding path is the grade object itself rather than one of its properties, so
			// the converter receives the whole LaatsteCijfer.
			result.SetBinding(VisualElement.BackgroundColorProperty, "LaatsteCijfer", converter: new CijferToBackgroundColorConverter());
			return result;
		}

		Label CreateLaatsteCijferStrLabel()
		{
			var label = new Label
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				AutomationId = "LaatsteCijferLabel"
			};
			label.SetBinding(Label.TextProperty, "LaatsteCijfer.CijferStr");
			// The text color is converted from the whole grade object, just as the block
			// background is.
			label.SetBinding(Label.TextColorProperty, "LaatsteCijfer", converter: new CijferToColorConverter());
			return label;
		}

		Label CreateLaatsteCijferInvoerdatumLabel()
		{
			var label = new Label
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				AutomationId = "LaatsteCijferInvoerdatumLabel",
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
			};
			label.SetBinding(Label.TextProperty, "LaatsteCijfer.DisplayDatumIngevoerd");
			return label;
		}

		/// <summary>
		/// The average text and its indicator sit side by side in a horizontal stack, wrapped in a
		/// padded stack. Unlike the latest-grade block, this background is a fixed theme color
		/// rather than a bound one.
		/// </summary>
		ContentView CreateGemiddeldeCijferStrView()
		{
			StackLayout stackLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Padding = new Thickness(0),
				Orientation = StackOrientation.Horizontal
			};
			stackLayout.Children.Add(CreateGemiddeldeCijferStrLabel());
			stackLayout.Children.Add(CreateIndicatorGemiddeldeLabel());
			StackLayout contentStackLayout = new StackLayout
			{
				Padding = 8,
				VerticalOptions = LayoutOptions.Center
			};
			contentStackLayout.Children.Add(stackLayout);
			return new ContentView
			{
				Content = contentStackLayout,
				BackgroundColor = Styles.GetThemeColorFromString("GradeBlueBackgroundColor"),
				VerticalOptions = LayoutOptions.Fill,
				Padding = new Thickness(0)
			};
		}

		Label CreateGemiddeldeCijferStrLabel()
		{
			var label = new Label
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				FontAttributes = FontAttributes.Bold,
				AutomationId = "GemiddeldeCijferLabel"
			};
			label.SetBinding(Label.TextProperty, "GemiddeldeCijfer.CijferStr");
			// The text color follows the average grade object through the same converter used for
			// the latest grade.
			label.SetBinding(Label.TextColorProperty, "GemiddeldeCijfer", converter: new CijferToColorConverter());
			return label;
		}

		Label CreateIndicatorGemiddeldeLabel()
		{
			CustomIconLabel label = new CustomIconLabel
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				AutomationId = "IndicatorGemiddeldeLabel",
				Margin = new Thickness(2, 0, 2, 0)
			};
			// The indicator is shown only while GemiddeldeCijfer.IsNewOrChanged is true, and its
			// icon glyph comes from converting IndicatorGemiddelde.
			label.SetBinding(VisualElement.IsVisibleProperty, "GemiddeldeCijfer.IsNewOrChanged");
			label.SetBinding(Label.TextProperty, new Binding("GemiddeldeCijfer.IndicatorGemiddelde", converter: new IndicatorToIconConverter()));
			return label;
		}
	}
}
