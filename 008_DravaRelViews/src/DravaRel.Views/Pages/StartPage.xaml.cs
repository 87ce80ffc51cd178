/*
 * Builds the start page in code: it registers converters and styles as resources, then fills the
 * title bar and scrolling cards with bindings to the auto-wired view model.
 */
using System.Collections.Generic;
using FFImageLoading.Svg.Forms;
using DravaRel.ViewModels.Extensions;
using DravaRel.Views.Controls;
using DravaRel.Views.Converters;
using DravaRel.Views.Localization;
using DravaRel.Views.Templates;
using DravaRel.Views.Views.AfsprakenWidgets;
using DravaRel.Views.Views.MededelingenWidgets;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Pages
{
    public partial class StartPage : ContentPage
    {
        /// <summary>
        /// Looks up a localization key by calling TranslateExtension directly, with no service
        /// provider.
        /// </summary>
        private static string Translate(string key)
        {
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private void InitializeComponent()
        {
            var boolNegationConverter = new BoolNegationConverter();
            var nrOfRoosterwijzigingenConverter = new NrOfRoosterwijzigingenToStringConverter();
            var vandaagTomorrowConverter = new DateTimeToVandaagTomorrowDayFormatStringConverter();
            vandaagTomorrowConverter.SetValue(DateTimeToVandaagTomorrowDayFormatStringConverter.UseColonProperty, true);
            var vandaagTomorrowNoColonConverter = new DateTimeToVandaagTomorrowDayFormatStringConverter();
            vandaagTomorrowNoColonConverter.SetValue(DateTimeToVandaagTomorrowDayFormatStringConverter.UseColonProperty, false);
            var straksTomorrowConverter = new DateTimeToStraksTomorrowDayFormatStringConverter();
            var isJarigToColorConverter = new BoolConverter { True = Colors.PrimaryDefault, False = Colors.Grey500 };
            var moreJarigenMarginConverter = new BoolConverter { True = new Thickness(0, 0, 24, 0) };
            var profileBorderSizeConverter = new BoolConverter { True = 56d };
            var isGreaterThanZeroConverter = new IsGreaterThanZeroConverter();
            var opacity10Converter = new ColorOpacityConverter { Opacity = 0.1 };

            var whiteLabelStyle = new Style(typeof(Label)) { Class = "WhiteLabel" };
            whiteLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Colors.White });

            var frameStyle = new Style(typeof(Frame));
            frameStyle.Setters.Add(new Setter { Property = Frame.HasShadowProperty, Value = true });
            frameStyle.Setters.Add(new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = new Thickness(8) });

            var resources = new ResourceDictionary();
            resources.Add("BoolNegationConverter", boolNegationConverter);
            resources.Add("NrOfRoosterwijzigingenToStringConverter", nrOfRoosterwijzigingenConverter);
            resources.Add("DateTimeToVandaagTomorrowDayFormatStringConverter", vandaagTomorrowConverter);
            resources.Add("DateTimeToVandaagTomorrowNoColonStringConverter", vandaagTomorrowNoColonConverter);
            resources.Add("DateTimeToStraksTomorrowDayFormatStringConverter", straksTomorrowConverter);
            resources.Add("IsJarigToColorConverter", isJarigToColorConverter);
            resources.Add("MoreJarigenMarginConverter", moreJarigenMarginConverter);
            resources.Add("ProfileBorderSizeConverter", profileBorderSizeConverter);
            resources.Add("IsGreaterThanZeroConverter", isGreaterThanZeroConverter);
            resources.Add("Opacity10%", opacity10Converter);
            resources.Add(whiteLabelStyle);
            resources.Add(frameStyle);

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("StartPageName", this);
            if (StyleId == null)
                StyleId = "StartPageName";
            StartPageName = this;

            Resources = resources;
            ViewModelLocator.SetAutowireViewModel(this, true);
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            AutomationId = "StartPage";
            Title = Translate("StartLabel");
            IconImageSource = new FileImageSource { File = "start.png" };
            SetBinding(IsBusyProperty, new Binding("IsBusy"));
            ControlTemplate = new MagisterTemplate();

            // Title view
            var titleGrid = new Grid { ColumnSpacing = 0 };
            if (Device.RuntimePlatform == Device.iOS)
                titleGrid.Margin = new Thickness(0, 0, 8, 0);
            else if (Device.RuntimePlatform == Device.Android)
                titleGrid.Margin = new Thickness(-8, 0, 16, 0);
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var profileButton = new SolidIconLabel
            {
                AutomationId = "ProfielButton",
                Text = Icons.Bars,
                TextColor = Colors.White,
                Padding = new Thickness(8, 12, 32, 12),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetColumn(profileButton, 0);
            profileButton.FontSize = Device.GetNamedSize(NamedSize.Large, profileButton);
            var profileButtonTap = new TapGestureRecognizer();
            profileButtonTap.SetBinding(TapGestureRecognizer.CommandProperty, new TemplateBinding("BindingContext.ProfileCommand"));
            profileButton.GestureRecognizers.Add(profileButtonTap);
            titleGrid.Children.Add(profileButton);

            var accountPicture = new ProfilePictureWidget
            {
                AutomationId = "AccountPicture",
                HeightRequest = 32,
                WidthRequest = 32,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(accountPicture, 2);
            accountPicture.SetBinding(ProfilePictureWidget.PersoonProperty, new TemplateBinding("BindingContext.User.Medewerker"));
            var accountPictureTap = new TapGestureRecognizer();
            accountPictureTap.SetBinding(TapGestureRecognizer.CommandProperty, new TemplateBinding("BindingContext.ProfileCommand"));
            accountPicture.GestureRecognizers.Add(accountPictureTap);
            titleGrid.Children.Add(accountPicture);

            NavigationPage.SetTitleView(this, titleGrid);

            // Page content
            var scrollView = new ScrollView { AutomationId = "StartView" };

            var rootGrid = new Grid { BackgroundColor = Colors.Grey50 };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(200) });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            rootGrid.Children.Add(new BoxView { BackgroundColor = Colors.PrimaryDarker });

            var mainStack = new StackLayout
            {
                AutomationId = "StartPageFrameStackLayout",
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(16),
                Spacing = 16
            };
            Grid.SetRow(mainStack, 0);
            Grid.SetRowSpan(mainStack, 2);

            // Date and greeting
            var dateAndGreetingStack = new StackLayout { AutomationId = "DateAndGreetingStackLayout", Spacing = 0 };
            var todayLabel = new Label { StyleClass = new List<string> { "WhiteLabel" } };
            todayLabel.SetBinding(Label.TextProperty, new Binding("Today", stringFormat: "{0:dddd d MMMM}"));
            dateAndGreetingStack.Children.Add(todayLabel);

            var greetingLabel = new Label
            {
                AutomationId = "GroetText",
                TextColor = Colors.PrimaryLighter,
                FontAttributes = FontAttributes.Bold
            };
            greetingLabel.SetBinding(Label.TextProperty, new Binding("GreetingMessage"));
            greetingLabel.FontSize = Device.GetNamedSize(NamedSize.Large, greetingLabel);
            dateAndGreetingStack.Children.Add(greetingLabel);
            mainStack.Children.Add(dateAndGreetingStack);

            // Timetable changes
            var roosterwijzigingFrame = new Frame
            {
                AutomationId = "Roosterwijzigingkaartje",
                BackgroundColor = Colors.PrimaryDefault
            };
            var roosterwijzigingGrid = new Grid();
            roosterwijzigingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            roosterwijzigingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var roosterwijzigingTap = new TapGestureRecognizer();
            roosterwijzigingTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("RoosterwijzigingenCommand"));
            roosterwijzigingGrid.GestureRecognizers.Add(roosterwijzigingTap);

            var noRoosterwijzigingenStack = new StackLayout { Padding = new Thickness(8, 0) };
            noRoosterwijzigingenStack.SetBinding(IsVisibleProperty, new Binding("HasRoosterWijzigingen", converter: boolNegationConverter));
            noRoosterwijzigingenStack.Children.Add(new Label
            {
                Text = Translate("RoosterwijzigingLabel"),
                FontAttributes = FontAttributes.Bold,
                StyleClass = new List<string> { "WhiteLabel" }
            });
            noRoosterwijzigingenStack.Children.Add(new Label
            {
                Text = Translate("NoRoosterwijzigingenEmptyStateLabel"),
                StyleClass = new List<string> { "WhiteLabel" }
            });
            roosterwijzigingGrid.Children.Add(noRoosterwijzigingenStack);

            var roosterwijzigingenGrid = new Grid { Padding = new Thickness(8, 0) };
            roosterwijzigingenGrid.SetBinding(IsVisibleProperty, new Binding("HasRoosterWijzigingen"));
            roosterwijzigingenGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            roosterwijzigingenGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            roosterwijzigingenGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            roosterwijzigingenGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var vandaagLabel = new Label
            {
                AutomationId = "RoosterwijzigingVandaagLabel",
                StyleClass = new List<string> { "WhiteLabel" },
                FontAttributes = FontAttributes.Bold
            };
            Grid.SetColumn(vandaagLabel, 0);
            Grid.SetRow(vandaagLabel, 0);
            vandaagLabel.SetBinding(Label.TextProperty, new Binding("ClosestWorkingDay", converter: vandaagTomorrowConverter));
            roosterwijzigingenGrid.Children.Add(vandaagLabel);

            var vandaagCount = new Label
            {
                AutomationId = "RoosterwijzigingVandaag",
                StyleClass = new List<string> { "WhiteLabel" }
            };
            Grid.SetColumn(vandaagCount, 1);
            Grid.SetRow(vandaagCount, 0);
            vandaagCount.SetBinding(Label.TextProperty, new Binding("WijzigingenVandaag", converter: nrOfRoosterwijzigingenConverter));
            roosterwijzigingenGrid.Children.Add(vandaagCount);

            var laterLabel = new Label
            {
                AutomationId = "RoosterwijzigingLaterLabel",
                StyleClass = new List<string> { "WhiteLabel" },
                FontAttributes = FontAttributes.Bold
            };
            Grid.SetColumn(laterLabel, 0);
            Grid.SetRow(laterLabel, 1);
            laterLabel.SetBinding(Label.TextProperty, new Binding("NextWorkingDay", converter: vandaagTomorrowConverter));
            roosterwijzigingenGrid.Children.Add(laterLabel);

            var laterCount = new Label
            {
                AutomationId = "RoosterwijzigingLater",
                StyleClass = new List<string> { "WhiteLabel" }
            };
            Grid.SetColumn(laterCount, 1);
            Grid.SetRow(laterCount, 1);
            laterCount.SetBinding(Label.TextProperty, new Binding("WijzigingenNextBusinessDay", converter: nrOfRoosterwijzigingenConverter));
            roosterwijzigingenGrid.Children.Add(laterCount);
            roosterwijzigingGrid.Children.Add(roosterwijzigingenGrid);

            var arrowIcon = new RegularIconLabel
            {
                AutomationId = "ArrowIcon",
                Text = Icons.AngleRight,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Colors.White
            };
            Grid.SetColumn(arrowIcon, 1);
            arrowIcon.SetBinding(IsVisibleProperty, new Binding("HasRoosterWijzigingen"));
            roosterwijzigingGrid.Children.Add(arrowIcon);

            roosterwijzigingFrame.Content = roosterwijzigingGrid;
            mainStack.Children.Add(roosterwijzigingFrame);

            // Current appointment
            var huidigeAfspraakFrame = new Frame
            {
                AutomationId = "HuidigeAfspraak",
                Padding = new Thickness(0, 8, 0, 0)
            };
            huidigeAfspraakFrame.SetBinding(IsVisibleProperty, new Binding("HasHuidigeAfspraak"));
            Grid.SetRow(huidigeAfspraakFrame, 1);
            var huidigeAfspraakStack = new StackLayout();
            var huidigeAfspraakTap = new TapGestureRecognizer();
            huidigeAfspraakTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("AfspraakSelectedCommand"));
            huidigeAfspraakTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("HuidigeAfspraak"));
            huidigeAfspraakStack.GestureRecognizers.Add(huidigeAfspraakTap);

            var huidigeAfspraakView = new AfspraakView();
            huidigeAfspraakView.SetBinding(BindingContextProperty, new Binding("HuidigeAfspraak"));
            huidigeAfspraakStack.Children.Add(huidigeAfspraakView);

            var huidigeAfspraakProgressBar = new ProgressBar
            {
                AutomationId = "HuidigeAfspraakProgressBar",
                ScaleY = 2,
                VerticalOptions = LayoutOptions.Fill,
                ProgressColor = Colors.PrimaryDefault
            };
            huidigeAfspraakProgressBar.SetBinding(ProgressBar.ProgressProperty, new Binding("HuidigeAfspraakProgress"));
            huidigeAfspraakStack.Children.Add(huidigeAfspraakProgressBar);

            huidigeAfspraakFrame.Content = huidigeAfspraakStack;
            mainStack.Children.Add(huidigeAfspraakFrame);

            // Next appointment
            var volgendeAfspraakFrame = new Frame
            {
                AutomationId = "VolgendeAfspraak",
                Padding = new Thickness(0, 8, 0, 0)
            };
            volgendeAfspraakFrame.SetBinding(IsVisibleProperty, new Binding("HasVolgendeAfspraak"));
            var volgendeAfspraakStack = new StackLayout();
            var volgendeAfspraakTap = new TapGestureRecognizer();
            volgendeAfspraakTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("AfspraakSelectedCommand"));
            volgendeAfspraakTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("VolgendeAfspraak"));
            volgendeAfspraakStack.GestureRecognizers.Add(volgendeAfspraakTap);

            var volgendeAfspraakTitle = new Label
            {
                AutomationId = "VolgendeAfspraakTitle",
                Margin = new Thickness(12, 0),
                FontAttributes = FontAttributes.Bold
            };
            volgendeAfspraakTitle.SetBinding(Label.TextProperty, new Binding("VolgendeAfspraak.Period.Begin", converter: straksTomorrowConverter));
            volgendeAfspraakTitle.FontSize = Device.GetNamedSize(NamedSize.Large, volgendeAfspraakTitle);
            volgendeAfspraakStack.Children.Add(volgendeAfspraakTitle);

            var volgendeAfspraakView = new AfspraakView();
            volgendeAfspraakView.SetBinding(BindingContextProperty, new Binding("VolgendeAfspraak"));
            volgendeAfspraakStack.Children.Add(volgendeAfspraakView);

            volgendeAfspraakFrame.Content = volgendeAfspraakStack;
            mainStack.Children.Add(volgendeAfspraakFrame);

            // Unread announcements
            var mededelingenView = new StartMededelingenView
            {
                AutomationId = "OngelezenMededelingen",
                Padding = new Thickness(12, 8)
            };
            mededelingenView.SetBinding(IsVisibleProperty, new Binding("HasMededelingenPrivilege"));
            mainStack.Children.Add(mededelingenView);

            // Birthdays
            var verjaardagenFrame = new Frame
            {
                AutomationId = "Verjaardagen",
                Padding = new Thickness(16)
            };
            var verjaardagenTap = new TapGestureRecognizer();
            verjaardagenTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("VerjaardagenCommand"));
            verjaardagenFrame.GestureRecognizers.Add(verjaardagenTap);

            var verjaardagenStack = new StackLayout();

            var verjaardagenHeaderGrid = new Grid();
            var verjaardagenTitle = new Label
            {
                AutomationId = "VerjaardagenTitle",
                Margin = new Thickness(0, 0, 0, 16)
            };
            verjaardagenTitle.SetBinding(Label.TextProperty, new Binding("JarigenCountText", stringFormat: Translate("BirthdaysThisWeekLabel")));
            verjaardagenTitle.FontSize = Device.GetNamedSize(NamedSize.Medium, verjaardagenTitle);
            verjaardagenHeaderGrid.Children.Add(verjaardagenTitle);

            var headerCake = new SvgCachedImage
            {
                Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("birthdaycake.svg"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 22
            };
            headerCake.SetBinding(IsVisibleProperty, new Binding("FirstJarigen.Count", converter: isGreaterThanZeroConverter));
            verjaardagenHeaderGrid.Children.Add(headerCake);
            verjaardagenStack.Children.Add(verjaardagenHeaderGrid);

            var jarigenGrid = new Grid();
            var jarigenCollection = new CollectionView
            {
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 100,
                ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical) { Span = 4 }
            };
            jarigenCollection.SetBinding(ItemsView.ItemsSourceProperty, new Binding("FirstJarigen"));
            jarigenCollection.SetBinding(View.MarginProperty, new Binding("HasMoreJarigen", converter: moreJarigenMarginConverter));

            var emptyStack = new StackLayout { Spacing = 8 };
            emptyStack.Children.Add(new SvgCachedImage
            {
                HorizontalOptions = LayoutOptions.Center,
                Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("birthdaycake.svg"),
                WidthRequest = 50
            });
            emptyStack.Children.Add(new Label
            {
                AutomationId = "GeenVerjaardagenLabel",
                Text = Translate("NoBirthdayNoCake"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            });
            jarigenCollection.EmptyView = emptyStack;

            var jarigeItemTemplate = new DataTemplate();
            var jarigeItemTemplateLoader = new JarigeItemTemplate
            {
                parentValues = new object[] { jarigeItemTemplate, jarigenCollection, jarigenGrid, verjaardagenStack, verjaardagenFrame, mainStack, rootGrid, scrollView, this },
                root = this
            };
            ((IDataTemplate)jarigeItemTemplate).LoadTemplate = jarigeItemTemplateLoader.LoadDataTemplate;
            jarigenCollection.ItemTemplate = jarigeItemTemplate;
            jarigenGrid.Children.Add(jarigenCollection);

            var moreJarigenGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start
            };
            moreJarigenGrid.SetBinding(IsVisibleProperty, new Binding("HasMoreJarigen"));

            var moreJarigenCircle = new SolidIconLabel
            {
                Text = Icons.Circle,
                FontSize = 30,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            moreJarigenCircle.SetBinding(Label.TextColorProperty, new Binding(".", converter: opacity10Converter, source: Colors.Primary500));
            moreJarigenGrid.Children.Add(moreJarigenCircle);

            var moreJarigenCount = new Label
            {
                AutomationId = "MoreJarigenCount",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Colors.PrimaryDefault,
                FontAttributes = FontAttributes.Bold
            };
            moreJarigenCount.SetBinding(Label.TextProperty, new Binding("MoreJarigenCount", stringFormat: "+{0}"));
            moreJarigenCount.FontSize = Device.GetNamedSize(NamedSize.Small, moreJarigenCount);
            moreJarigenGrid.Children.Add(moreJarigenCount);

            jarigenGrid.Children.Add(moreJarigenGrid);
            verjaardagenStack.Children.Add(jarigenGrid);
            verjaardagenFrame.Content = verjaardagenStack;
            mainStack.Children.Add(verjaardagenFrame);

            rootGrid.Children.Add(mainStack);

            var activityControl = new ActivityControl
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRowSpan(activityControl, 2);
            activityControl.SetBinding(ActivityControl.IsActiveProperty, new Binding("IsBusy"));
            activityControl.SetValue(ActivityControl.FadeTimeProperty, 1000u);
            activityControl.SetValue(ActivityControl.ColorProperty, Colors.White);
            rootGrid.Children.Add(activityControl);

            scrollView.Content = rootGrid;
            Content = scrollView;
        }
    }
}
