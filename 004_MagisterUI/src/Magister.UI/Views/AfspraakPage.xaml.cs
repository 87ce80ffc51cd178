/*
 * Builds the lesson-detail page entirely in code: a scrollable column of sections bound to a view
 * model, delete and edit toolbar items, a busy overlay and a connectivity bar. Each section's
 * visibility, text and tap command come from binding paths, either on the view model itself or
 * under its SelectedObject. Small static factories build the sections, and Place positions each
 * child in a shared three-column grid layout. RefreshOnResume reloads the data by re-initialising
 * the view model when it is the expected type.
 */
using System.Collections.Generic;
using DravaRel.Models;
using DravaRel.Utils;
using DravaRel.ViewModels;
using Magister.UI.Controls;
using Magister.UI.Converter;
using Magister.UI.Extension;
using Magister.UI.Views.Base;
using Prism.Services;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Magister.UI.Views
{
	public partial class AfspraakPage : BasePage, IMagisterPage
	{
		public AfspraakPage()
		{
			InitializeComponent();
			this.Title = "Lesinformatie";
		}

		public AfspraakPage(List<Magister.Api.Model.Afspraak> allAfspraken, Magister.Api.Model.Afspraak afspraak) : base()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Does nothing unless the BindingContext is an AfspraakViewModel, and then re-runs its
		/// initialisation with a null argument.
		/// </summary>
		public async System.Threading.Tasks.Task RefreshOnResume()
		{
			if (BindingContext is Magister.Core.ViewModels.AfspraakViewModel viewModel)
				await viewModel.InitializeAsync(null);
		}

		/// <summary>
		/// Registers the converters under string keys, adds the toolbar items, then builds the
		/// layout tree and assigns it to Content last.
		/// </summary>
		private void InitializeComponent()
		{
			var inverseBoolConverter = new InverseBoolConverter();
			Resources = new ResourceDictionary
			{
				{ "InverseBoolConverter", inverseBoolConverter },
				{ "ZeroToBoolConverter", new ZeroToBoolConverter() },
				{ "DisplayStateToColorConverter", new DisplayStateToColorConverter() },
				{ "ContentTypeToIconConverter", new ContentTypeToIconConverter() },
				{ "ObjectStateToColorConverter", new ObjectStateToColorConverter() },
				{ "CountToHeightConverter", new CountToHeightConverter() }
			};
			Title = "Lesinformatie";

			var deleteItem = new HideableToolbarItem();
			deleteItem.SetBinding(HideableToolbarItem.IsVisibleProperty, "CanDeleteAfspraak");
			deleteItem.SetBinding(MenuItem.CommandProperty, "DeleteCommand");
			deleteItem.Pagina = this;
			deleteItem.Icon = "ic_delete_white_24dp";
			deleteItem.Priority = 0;
			ToolbarItems.Add(deleteItem);

			var editItem = new HideableToolbarItem();
			editItem.SetBinding(HideableToolbarItem.IsVisibleProperty, "CanEditAfspraak");
			editItem.SetBinding(MenuItem.CommandProperty, "EditCommand");
			editItem.Pagina = this;
			editItem.Icon = "ic_mode_edit_white_24dp";
			editItem.Priority = 1;
			ToolbarItems.Add(editItem);

			var rootGrid = new Grid { Padding = new Thickness(0), ColumnSpacing = 0, RowSpacing = 0 };
			rootGrid.SetDynamicResource(VisualElement.StyleProperty, "MagisterFlyoutPageGrid");
			rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			var scrollView = new ScrollView { Padding = new Thickness(0) };
			Grid.SetRow(scrollView, 0);

			var detailGrid = new Grid { RowSpacing = 0, Padding = new Thickness(0) };
			detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			var headerGrid = new Grid { Padding = new Thickness(8) };
			headerGrid.SetDynamicResource(VisualElement.StyleProperty, "MagisterGroupingHeaderGrid");
			var onderwerpLabel = new Label();
			onderwerpLabel.SetBinding(Label.TextProperty, "SelectedObject.Onderwerp");
			onderwerpLabel.SetDynamicResource(VisualElement.StyleProperty, "MagisterLabelHeadingPage");
			headerGrid.Children.Add(onderwerpLabel);
			detailGrid.Children.Add(headerGrid);

			var contentLayout = new StackLayout { Padding = new Thickness(0), VerticalOptions = LayoutOptions.StartAndExpand };
			Grid.SetRow(contentLayout, 1);

			var headerSeparator = new BoxView();
			headerSeparator.SetDynamicResource(VisualElement.StyleProperty, "MagisterHeaderSeparatorBoxView");
			contentLayout.Children.Add(headerSeparator);

			var tijdstipSection = new StackLayout { Padding = new Thickness(8) };
			tijdstipSection.Children.Add(CreateHeadingLabel("Tijdstip"));
			tijdstipSection.Children.Add(CreateBoundLabel("SelectedObject.DisplayDatum", "DatumLabel"));
			tijdstipSection.Children.Add(CreateBoundLabel("SelectedObject.DisplayStartEndTime", "StartTijdLabel"));
			contentLayout.Children.Add(tijdstipSection);

			contentLayout.Children.Add(CreateSeparator("SelectedObject.HasLocatie"));
			contentLayout.Children.Add(CreateDetailSection("SelectedObject.HasLocatie", "Locatie", "SelectedObject.Lokatie", "LocatieLabel"));

			contentLayout.Children.Add(CreateSeparator("SelectedObject.HasVakken"));
			contentLayout.Children.Add(CreateDetailSection("SelectedObject.HasVakken", "Vak", "SelectedObject.DisplayVakken", "VakkenLabel"));

			contentLayout.Children.Add(CreateSeparator("SelectedObject.HasDeelnemers"));
			contentLayout.Children.Add(CreateDetailSection("SelectedObject.HasDeelnemers", "Docenten", "SelectedObject.DisplayDeelnemers", "DocentenLabel"));

			contentLayout.Children.Add(CreateSeparator("SelectedObject.HasOpdracht"));
			contentLayout.Children.Add(CreateOpdrachtSection());

			contentLayout.Children.Add(CreateSeparator("SelectedObject.HasInhoud"));
			contentLayout.Children.Add(CreateHuiswerkSection());

			contentLayout.Children.Add(CreateSeparator("HasKeuzewerktijd"));
			contentLayout.Children.Add(CreateKeuzewerktijdSection(inverseBoolConverter));

			contentLayout.Children.Add(CreateSeparator("HasStudiewijzers"));
			contentLayout.Children.Add(CreateStudiewijzerSection());

			var bijlagenControl = new BijlagenControl();
			bijlagenControl.SetBinding(VisualElement.IsVisibleProperty, "SelectedObject.HeeftBijlagen");
			bijlagenControl.SetBinding(BijlagenControl.BijlagenProperty, "SelectedObject.Bijlagen");
			contentLayout.Children.Add(bijlagenControl);

			detailGrid.Children.Add(contentLayout);
			scrollView.Content = detailGrid;
			rootGrid.Children.Add(scrollView);

			var activityControl = new ActivityControl();
			activityControl.SetValue(ActivityControl.MessageProperty, "");
			activityControl.SetBinding(ActivityControl.InProgressProperty, "IsRefreshing");
			activityControl.SetValue(ActivityControl.TransparencyProperty, 0.45);
			activityControl.VerticalOptions = LayoutOptions.FillAndExpand;
			Grid.SetRowSpan(activityControl, 2);
			rootGrid.Children.Add(activityControl);

			var connectivityControl = new ConnectivityControl();
			Grid.SetRow(connectivityControl, 1);
			connectivityControl.SetBinding(ConnectivityControl.IsConnectedProperty, "IsConnected");
			connectivityControl.SetBinding(ConnectivityControl.MessageProperty, "LastSynchronizedDisplay");
			rootGrid.Children.Add(connectivityControl);

			Content = rootGrid;
		}

		/// <summary>
		/// Lays out a grid with three star rows and columns Auto/Star/Auto. The heading spans
		/// columns 0–1 of row 0. The icon covers rows 1–2 of column 0, the title and status sit in
		/// rows 1 and 2 of column 1, and the arrow covers rows 1–2 of column 2.
		/// </summary>
		private static StackLayout CreateOpdrachtSection()
		{
			// The Opdracht.* paths below are resolved on the view model, not under SelectedObject,
			// while visibility depends on SelectedObject.HasOpdracht.
			var section = CreateTappableSection("ELOOpdrachtContainer", "SelectedObject.HasOpdracht", "GotoOpdracht");
			var grid = CreateSectionGrid(GridLength.Star, GridLength.Star, GridLength.Star);

			var headingLabel = CreateHeadingLabel("Opdracht");
			Place(headingLabel, 0, 0, columnSpan: 2);
			headingLabel.AutomationId = "OpdrachtLabel";
			grid.Children.Add(headingLabel);

			var opdrachtIcon = new RegularIconLabel { Text = Icons.Opdracht };
			Place(opdrachtIcon, 1, 0, rowSpan: 2);
			opdrachtIcon.HorizontalOptions = LayoutOptions.End;
			opdrachtIcon.VerticalOptions = LayoutOptions.Center;
			grid.Children.Add(opdrachtIcon);

			var titelLabel = new Label();
			titelLabel.SetBinding(Label.TextProperty, "Opdracht.Titel");
			titelLabel.SetDynamicResource(VisualElement.StyleProperty, "MagisterLabelHeading");
			Place(titelLabel, 1, 1);
			titelLabel.LineBreakMode = LineBreakMode.TailTruncation;
			titelLabel.VerticalOptions = LayoutOptions.End;
			titelLabel.Margin = new Thickness(0);
			grid.Children.Add(titelLabel);

			var statusLabel = new Label();
			statusLabel.SetBinding(Label.TextProperty, "Opdracht.DisplayStatusDatum");
			Place(statusLabel, 2, 1);
			statusLabel.LineBreakMode = LineBreakMode.TailTruncation;
			statusLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
			statusLabel.VerticalOptions = LayoutOptions.Start;
			grid.Children.Add(statusLabel);

			grid.Children.Add(CreateNextIcon(1));

			section.Children.Add(grid);
			return section;
		}

		/// <summary>
		/// Two rows, Auto then Star. The type label spans columns 0–1 of row 0, the icon and the
		/// content text share row 1, and the arrow covers rows 0–1 of column 2.
		/// </summary>
		private static StackLayout CreateHuiswerkSection()
		{
			var section = CreateTappableSection("HuiswerkContainer", "SelectedObject.HasInhoud", "GotoHuiswerk");
			var grid = CreateSectionGrid(GridLength.Auto, GridLength.Star);
			grid.ColumnSpacing = 0;

			var typeLabel = new Label();
			typeLabel.SetBinding(Label.TextProperty, "SelectedObject.DisplayHuiswerkType");
			typeLabel.SetDynamicResource(VisualElement.StyleProperty, "MagisterLabelHeadingDetail");
			Place(typeLabel, 0, 0, columnSpan: 2);
			typeLabel.AutomationId = "HuiswerkOfInformatieLabel";
			grid.Children.Add(typeLabel);

			var huiswerkIcon = new RegularIconLabel { Text = Icons.Huiswerk };
			Place(huiswerkIcon, 1, 0);
			huiswerkIcon.VerticalOptions = LayoutOptions.Center;
			// The icon and the arrow hide when CanGotoHuiswerk is false, but the whole-section tap
			// stays bound to GotoHuiswerk.
			huiswerkIcon.SetBinding(VisualElement.IsVisibleProperty, "CanGotoHuiswerk");
			grid.Children.Add(huiswerkIcon);

			var inhoudView = new ContentView { Padding = new Thickness(0), VerticalOptions = LayoutOptions.StartAndExpand };
			Place(inhoudView, 1, 1);
			var inhoudLabel = new MultiLineLabel();
			inhoudLabel.SetBinding(Label.TextProperty, "SelectedObject.DisplayInhoud");
			inhoudLabel.AutomationId = "InhoudMultiLabel";
			inhoudLabel.VerticalOptions = LayoutOptions.Center;
			inhoudLabel.SetBinding(VisualElement.IsVisibleProperty, "SelectedObject.HasInhoud");
			inhoudLabel.LineBreakMode = LineBreakMode.TailTruncation;
			inhoudView.Content = inhoudLabel;
			grid.Children.Add(inhoudView);

			var nextIcon = CreateNextIcon(0);
			nextIcon.SetBinding(VisualElement.IsVisibleProperty, "CanGotoHuiswerk");
			grid.Children.Add(nextIcon);

			section.Children.Add(grid);
			return section;
		}

		/// <summary>
		/// Takes the converter instance that InitializeComponent also registers as a resource, so
		/// the offline label can use it in code.
		/// </summary>
		private static StackLayout CreateKeuzewerktijdSection(IValueConverter inverseBoolConverter)
		{
			var section = new StackLayout();
			section.SetBinding(VisualElement.IsVisibleProperty, "KanKeuzeWerktijdWijzigen");
			section.Padding = new Thickness(8);
			section.Spacing = 4;
			section.Orientation = StackOrientation.Horizontal;
			section.HorizontalOptions = LayoutOptions.FillAndExpand;

			var textLayout = new StackLayout { Padding = new Thickness(0), HorizontalOptions = LayoutOptions.FillAndExpand };
			// The tap recognizer sits only on the text column, so taps on the arrow icon beside it
			// fire no command.
			var tapGesture = new TapGestureRecognizer();
			tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "GotoKeuzewerktijd");
			textLayout.GestureRecognizers.Add(tapGesture);

			var headingLabel = CreateHeadingLabel("Keuzewerktijd");
			headingLabel.AutomationId = "KeuzewerktijdLabel";
			textLayout.Children.Add(headingLabel);

			var omschrijvingLabel = CreateBoundLabel("KeuzewerktijdOmschrijving", "KWTOmschrijvingLabel");
			// This label and the offline label bind to the same IsConnected value, one directly
			// and one through the inverse converter, so exactly one of them shows.
			omschrijvingLabel.SetBinding(VisualElement.IsVisibleProperty, "IsConnected");
			textLayout.Children.Add(omschrijvingLabel);

			var offlineLabel = new Label { Text = "Niet beschikbaar", AutomationId = "KWTOfflineLabel" };
			offlineLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsConnected", converter: inverseBoolConverter));
			textLayout.Children.Add(offlineLabel);

			section.Children.Add(textLayout);

			var arrowIcon = new RegularIconLabel
			{
				AutomationId = "KWTArrowIcon",
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Text = Icons.Next
			};
			arrowIcon.SetBinding(VisualElement.IsVisibleProperty, "KanKeuzeWerktijdWijzigen");
			section.Children.Add(arrowIcon);

			return section;
		}

		/// <summary>
		/// Follows the homework layout: the heading in row 0 spanning columns 0–1, the icon and
		/// titles in row 1, and the arrow covering rows 0–1 of column 2.
		/// </summary>
		private static StackLayout CreateStudiewijzerSection()
		{
			var section = CreateTappableSection("StudiewijzerContainer", "HasStudiewijzers", "GotoStudiewijzers");
			var grid = CreateSectionGrid(GridLength.Star, GridLength.Star);
			grid.ColumnSpacing = 0;

			var headingLabel = CreateHeadingLabel("Studiewijzers");
			Place(headingLabel, 0, 0, columnSpan: 2);
			headingLabel.AutomationId = "StudiewijzersLabel";
			grid.Children.Add(headingLabel);

			var studiewijzerIcon = new RegularIconLabel { Text = Icons.Studiewijzer };
			Place(studiewijzerIcon, 1, 0);
			studiewijzerIcon.HorizontalOptions = LayoutOptions.End;
			studiewijzerIcon.VerticalOptions = LayoutOptions.Center;
			studiewijzerIcon.SetBinding(VisualElement.IsVisibleProperty, "HasStudiewijzers");
			grid.Children.Add(studiewijzerIcon);

			var titelsView = new ContentView { Padding = new Thickness(0), VerticalOptions = LayoutOptions.Fill };
			Place(titelsView, 1, 1);
			var titelsLabel = new Label();
			titelsLabel.SetBinding(Label.TextProperty, "StudiewijzerTitels");
			titelsLabel.AutomationId = "StudiewijzerTitelsLabel";
			titelsLabel.VerticalOptions = LayoutOptions.Center;
			titelsLabel.SetBinding(VisualElement.IsVisibleProperty, "HasStudiewijzers");
			titelsLabel.LineBreakMode = LineBreakMode.TailTruncation;
			titelsView.Content = titelsLabel;
			grid.Children.Add(titelsView);

			grid.Children.Add(CreateNextIcon(0));

			section.Children.Add(grid);
			return section;
		}

		/// <summary>
		/// The tap recognizer is attached to the whole StackLayout, so a tap anywhere in the
		/// section runs the command at commandPath. The same section also hides as a whole when the
		/// bool at visibilityPath is false.
		/// </summary>
		private static StackLayout CreateTappableSection(string automationId, string visibilityPath, string commandPath)
		{
			var section = new StackLayout { AutomationId = automationId };
			section.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
			section.Padding = new Thickness(8);
			section.Spacing = 0;
			section.HorizontalOptions = LayoutOptions.FillAndExpand;

			var tapGesture = new TapGestureRecognizer();
			tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
			section.GestureRecognizers.Add(tapGesture);
			return section;
		}

		/// <summary>
		/// Adds one row per argument in the given order, so calling it with no arguments gives no
		/// row definitions. It always adds the columns Auto/Star/Auto, and CreateNextIcon relies on
		/// column 2 existing.
		/// </summary>
		private static Grid CreateSectionGrid(params GridLength[] rowHeights)
		{
			var grid = new Grid { Padding = new Thickness(0), RowSpacing = 2, BackgroundColor = Colors.Transparent };
			foreach (var height in rowHeights)
			{
				grid.RowDefinitions.Add(new RowDefinition { Height = height });
			}
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			return grid;
		}

		/// <summary>
		/// Binds visibility once on the container, so the heading and the value label hide
		/// together.
		/// </summary>
		private static StackLayout CreateDetailSection(string visibilityPath, string heading, string valuePath, string automationId)
		{
			var section = new StackLayout();
			section.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
			section.Padding = new Thickness(8);
			section.Children.Add(CreateHeadingLabel(heading));
			section.Children.Add(CreateBoundLabel(valuePath, automationId));
			return section;
		}

		/// <summary>
		/// Callers pass the same visibility path as the section that follows, so a hidden section
		/// does not leave a stray divider line.
		/// </summary>
		private static BoxView CreateSeparator(string visibilityPath)
		{
			var separator = new BoxView();
			separator.SetDynamicResource(VisualElement.StyleProperty, "MagisterSeparatorBoxView");
			separator.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
			return separator;
		}

		private static Label CreateHeadingLabel(string text)
		{
			var label = new Label { Text = text };
			label.SetDynamicResource(VisualElement.StyleProperty, "MagisterLabelHeadingDetail");
			return label;
		}

		private static Label CreateBoundLabel(string path, string automationId)
		{
			var label = new Label();
			label.SetBinding(Label.TextProperty, path);
			label.AutomationId = automationId;
			return label;
		}

		/// <summary>
		/// The row is where the arrow starts, and it always spans two rows in column 2. For
		/// example, CreateNextIcon(1) covers rows 1–2.
		/// </summary>
		private static RegularIconLabel CreateNextIcon(int row)
		{
			var icon = new RegularIconLabel { Text = Icons.Next };
			Place(icon, row, 2, rowSpan: 2);
			icon.HorizontalOptions = LayoutOptions.End;
			icon.VerticalOptions = LayoutOptions.Center;
			return icon;
		}

		/// <summary>
		/// Sets all four attached properties. Spans default to 1, so a single-cell placement also
		/// clears any span set earlier.
		/// </summary>
		private static void Place(View view, int row, int column, int rowSpan = 1, int columnSpan = 1)
		{
			Grid.SetRow(view, row);
			Grid.SetColumn(view, column);
			Grid.SetRowSpan(view, rowSpan);
			Grid.SetColumnSpan(view, columnSpan);
		}
	}
}
