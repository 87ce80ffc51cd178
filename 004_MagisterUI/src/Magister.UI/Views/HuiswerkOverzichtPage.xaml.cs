/*
 * Builds the weekly homework overview: a header with previous and next arrows around a week number
 * and date range, above a grouped list that shows the view model's collection. The header is
 * thrown away and rebuilt in the constructor, on every appearance and whenever the view model
 * reports a SelectedDate change, so its labels always match the current selection. Tapping an
 * arrow asks the view model to load data a week earlier or later. The PropertyChanged subscription
 * exists only between OnAppearing and OnDisappearing.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Magister.Api.Extension;
using Magister.Api.Helper;
using Magister.Core;
using Magister.Core.ViewModels;
using Magister.Core.ViewModels.Base;
using Magister.UI.Controls;
using Magister.UI.Extension;
using Magister.UI.Themes;
using Magister.UI.Views.Base;
using DravaRel.Utils;
using DravaRel.Utils.Helpers;
using Xamarin.Forms;

namespace Magister.UI.Views
{
    public partial class HuiswerkOverzichtPage : ContentPageViewBase<HuiswerkOverzichtViewModel>, IMagisterPage
    {
        public HuiswerkOverzichtPage()
        {
            // CreateWekenStack reads SelectedDate and DisplayDate from the view model, so it has
            // to be assigned before the header is built.
            ViewModel = ViewModelLocator.HuiswerkOverzichtViewModel;
            InitializeComponent();
            // The wekenstack container is a named element that InitializeComponent creates, so the
            // header can only be built after that call.
            CreateWekenStack();
            ScrollToCurrent();
            //Handend over the already created Collection
            listView.ItemsSource = ViewModel.GroupedCollection;
        }

        protected override void OnAppearing()
        {
            CreateWekenStack();// When coming back from a lower page with the back command you need to rebuild the header section manully.
            ScrollToCurrent();
            base.OnAppearing();
            // Subscribing here and unsubscribing in OnDisappearing keeps each appearance to one
            // handler, and stops header rebuilds while the page is hidden.
            ViewModel.PropertyChanged += HuiswerkOverzichtPage_PropertyChanged;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel.PropertyChanged -= HuiswerkOverzichtPage_PropertyChanged;
        }

        private void ScrollToCurrent()
        {
        }

        private void HuiswerkOverzichtPage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only SelectedDate changes rebuild the header; every other property change is
            // ignored.
            if (e.PropertyName.Equals(nameof(HuiswerkOverzichtViewModel.SelectedDate)))
            {
                CreateWekenStack();
                ScrollToCurrent();
            }
        }

        private void CreateWekenStack()
        {
            var grid = CreateWekenStackGrid();

            // Column 0 holds the back arrow, column 1 the week labels and column 2 the forward
            // arrow.
            grid.Children.Add(CreateArrowLabel(false), 0, 0);
            CreateLabelFromToSelectedDate(grid);
            grid.Children.Add(CreateArrowLabel(true), 2, 0);

            // Clearing first leaves exactly one header grid after repeated rebuilds; without it,
            // each rebuild would stack another header beneath the old one.
            wekenstack.Children.Clear();
            wekenstack.Children.Add(grid);
        }

        private Grid CreateWekenStackGrid()
        {
            var grid = new Grid
            {
                BackgroundColor = (Color)Application.Current.Resources["NavigationStackLayoutBackgroundColor"],
                Padding = 0,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            for (var i = 0; i < 3; i++)
            {
                // The outer columns are Auto so they fit the 62-unit arrow labels, and the middle
                // Star column takes the rest: on a 360-unit-wide screen that is about 236 units
                // for the week labels.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, (i == 0 || i == 2) ? GridUnitType.Auto : GridUnitType.Star) });
            }
            return grid;
        }

        private RegularIconLabel CreateArrowLabel(bool forward)
        {
            var arrowLabel = new RegularIconLabel
            {
                Text = (forward) ? Icons.Next : Icons.Previous,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                TextColor = Styles.GetThemeColorFromString("DefaultIconColor"),
                FontAttributes = FontAttributes.None,
                AutomationId = (forward) ? "VolgendeWeekButton" : "VorigeWeekButton",
                WidthRequest = 62,
                HeightRequest = 62,
                TouchColor = Styles.GetThemeColorFromString("DefaultTouchEffectColor")
            };

            var gestureRecognizer = CreateGestureRecognizerForDate(forward);
            arrowLabel.GestureRecognizers.Add(gestureRecognizer);

            return arrowLabel;
        }

        private TapGestureRecognizer CreateGestureRecognizerForDate(bool forward)
        {
            return new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    // Moves by NumerOfDaysInAWeek days in the chosen direction, starting from the
                    // selected date rather than today; if it returns 7 and day 10 is selected,
                    // forward requests day 17 and back requests day 3.
                    await ViewModel.RefreshDataForDateAsync(ViewModel.SelectedDate.AddDays((forward) ? DateTime.Now.NumerOfDaysInAWeek() : - DateTime.Now.NumerOfDaysInAWeek()));
                })
            };
        }

        private void CreateLabelFromToSelectedDate(Grid grid)
        {
            var weekNumberLabel = CreateDateNameLabel();
            var dateRangeLabel = CreateDateNumberLabel();
            var stackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = 8
            };

            stackLayout.Children.Add(weekNumberLabel);
            stackLayout.Children.Add(dateRangeLabel);
            grid.Children.Add(stackLayout, 1, 0);
        }

        private Label CreateDateNameLabel()
        {
            var cul = CultureInfo.DefaultThreadCurrentCulture;
            var culCaledar = cul.Calendar;
            // The week number follows the default thread culture's calendar, week rule and first
            // day of week, so the same date can show a different number under another culture.
            var weekOfYear = culCaledar.GetWeekOfYear(ViewModel.SelectedDate, DateTimeFormatInfo.GetInstance(cul).CalendarWeekRule, DateTimeFormatInfo.GetInstance(cul).FirstDayOfWeek);

            var weekNumberLabel = new Label
            {
                Text = "Week " + weekOfYear,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Styles.GetThemeColorFromString("TitleLabelTextColor"),
                FontAttributes = FontAttributes.Bold,
                AutomationId = "WeekNummerLabel"
            };

            return weekNumberLabel;
        }

        private Label CreateDateNumberLabel()
        {
            // Comparing only the Date parts ignores the time of day, so any time on today's date
            // counts as today and gets the bold title colour.
            var isToday = ViewModel.SelectedDate.Date == DateTime.Now.Date;

            var dateName = new Label
            {
                Text = ViewModel.DisplayDate,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = (isToday) ? Styles.GetThemeColorFromString("TitleLabelTextColor") : Styles.GetThemeColorFromString("DefaultButtonTextColor"),
                FontAttributes = (isToday) ? FontAttributes.Bold : FontAttributes.None,
                AutomationId = "WeekDatumsLabel"
            };

            return dateName;
        }

        public async Task RefreshOnResume()
        {
            // Reloads data for the date already selected without moving to another week; the
            // header is rebuilt here only if the view model raises a SelectedDate change.
            await ViewModel.RefreshDataForDateAsync(ViewModel.SelectedDate);
        }
    }
}
