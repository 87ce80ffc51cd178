/*
 * Builds, in code rather than XAML, the item view used for birthday entries on the start page. The
 * view is a three-row grid: a profile picture with a gift badge, the name, then the next birthday.
 * Item values come from the item's binding context. The tap command is taken from the element
 * registered as "StartPageName", so the page's view model handles taps. Converters are looked up
 * through GetResource, which checks page resources before application resources.
 */
using DravaRel.ViewModels;
using DravaRel.ViewModels.Extensions;
using DravaRel.Views.Controls;
using Prism.Commands;
using System.Reactive;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StartPage : ContentPage
	{
		private StartPage StartPageName;

		public StartPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The factory delegate builds a separate view tree for each item, so no controls are
		/// shared between cells.
		/// </summary>
		private DataTemplate CreateJarigeTemplate()
		{
			return new DataTemplate(CreateJarigeView);
		}

		internal object CreateJarigeView()
		{
			var jarigeGrid = new Grid
			{
				AutomationId = "Jarige",
				RowSpacing = 0d
			};
			// Row 0 has a fixed 48-unit height for the picture. Rows 1 and 2 size to fit the name
			// and date labels.
			jarigeGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(48) });
			jarigeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			jarigeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			var leerlingTap = new TapGestureRecognizer();
			// The path "." passes the whole item as the command parameter.
			leerlingTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
			// The path goes through BindingContext on the named element, so the command comes from
			// the page's view model rather than from the item.
			leerlingTap.SetBinding(TapGestureRecognizer.CommandProperty,
				new Binding("BindingContext.LeerlingSelectedCommand", source: this.FindByName<object>("StartPageName")));
			jarigeGrid.GestureRecognizers.Add(leerlingTap);

			var pictureGrid = new Grid
			{
				RowSpacing = 0d,
				HorizontalOptions = LayoutOptions.Center
			};

			var profilePicture = new ProfilePictureWidget();
			Grid.SetColumn(profilePicture, 0);
			Grid.SetRow(profilePicture, 0);
			profilePicture.SetBinding(ProfilePictureWidget.PersoonProperty, new Binding("."));
			// The source is a fixed colour and the path is ".", so this binding only runs that
			// colour through the converter. It does not change from item to item.
			profilePicture.SetBinding(ProfilePictureWidget.BorderColorProperty,
				new Binding(".", converter: GetResource<IValueConverter>("Opacity10%"), source: Colors.Primary500));
			profilePicture.SetBinding(ProfilePictureWidget.BorderSizeProperty,
				new Binding("IsJarig", converter: GetResource<IValueConverter>("ProfileBorderSizeConverter")));
			pictureGrid.Children.Add(profilePicture);

			var giftGrid = new Grid
			{
				AutomationId = "Gift",
				RowSpacing = 0d,
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.End
			};
			// The gift badge is shown only while the item's IsJarig is true.
			giftGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsJarig"));

			var circleLabel = new SolidIconLabel
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Text = Icons.Circle,
				FontSize = 18d,
				TextColor = Colors.PrimaryDefault,
				HorizontalTextAlignment = TextAlignment.Center
			};
			giftGrid.Children.Add(circleLabel);

			// The icon is added after the circle, so it is drawn on top of it.
			var giftIcon = new RegularIconLabel
			{
				AutomationId = "GiftIcon",
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Text = Icons.Gift,
				FontSize = 12d,
				TextColor = Colors.White,
				HorizontalTextAlignment = TextAlignment.Center
			};
			giftGrid.Children.Add(giftIcon);

			// No row or column is set, so the badge shares cell 0,0 with the picture. Its End
			// alignments place it at the bottom-right corner.
			pictureGrid.Children.Add(giftGrid);
			jarigeGrid.Children.Add(pictureGrid);

			var naamLabel = new Label
			{
				AutomationId = "Naam",
				Margin = new Thickness(0d, 4d, 0d, 0d),
				HorizontalOptions = LayoutOptions.Center,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				LineBreakMode = LineBreakMode.TailTruncation
			};
			Grid.SetRow(naamLabel, 1);
			naamLabel.SetBinding(Label.TextProperty, new Binding("Roepnaam"));
			jarigeGrid.Children.Add(naamLabel);

			var verjaardagLabel = new Label
			{
				AutomationId = "VolgendeVerjaardag",
				HorizontalOptions = LayoutOptions.Center
			};
			Grid.SetRow(verjaardagLabel, 2);
			verjaardagLabel.SetBinding(Label.TextProperty,
				new Binding("NextBirthday", converter: GetResource<IValueConverter>("DateTimeToVandaagTomorrowNoColonStringConverter")));
			verjaardagLabel.SetBinding(Label.TextColorProperty,
				new Binding("IsJarig", converter: GetResource<IValueConverter>("IsJarigToColorConverter")));
			verjaardagLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
			jarigeGrid.Children.Add(verjaardagLabel);

			return jarigeGrid;
		}

		private T GetResource<T>(string key) where T : class
		{
			// Page resources take precedence over application resources with the same key. A
			// missing key or a value of another type yields null.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value as T;
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value as T;
			return null;
		}
	}
}
