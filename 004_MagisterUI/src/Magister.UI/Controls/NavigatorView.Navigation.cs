/*
 * Drives a one-week day strip from a bindable Date. When Date changes, OnDatePropertyChanging
 * fills seven Monday-to-Sunday date properties and their day-of-month numbers. UpdateUI then
 * repaints the seven day cells from that state: a marker and bold text for the selected weekday,
 * accent colours for today, and labels disabled outside the MinimumDate/MaximumDate window. The
 * two navigation commands never set Date themselves; they compute a target date and hand it to the
 * bound DateCommand. Theme changes reach UpdateUI through the CurrentTheme dynamic resource.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Magister.Api.Extension;
using Magister.UI.Extension;
using Magister.UI.Themes;
using Xamarin.Forms;

namespace Magister.UI.Controls
{
    public partial class NavigatorView : ContentView
    {
        /// <summary>
        /// Repaints when CurrentTheme changes, so the colours UpdateUI fetches by theme name are
        /// looked up again; every property name, that one included, still reaches the base
        /// implementation.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (propertyName == nameof(CurrentTheme))
                UpdateUI();

            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Its value is never read here; a change to it only triggers a repaint through
        /// OnPropertyChanged.
        /// </summary>
        public string CurrentTheme
        {
            get => (string) GetValue(CurrentThemeProperty);
            set => SetValue(CurrentThemeProperty, value);
        }

        /// <summary>
        /// Receives the target DateTime from both navigation commands and must be set before either
        /// runs, since they call Execute on it without a null check.
        /// </summary>
        public ICommand DateCommand
        {
            get => (ICommand) GetValue(DateCommandProperty);
            set => SetValue(DateCommandProperty, value);
        }

        /// <summary>
        /// Exclusive lower bound: week navigation and each day label's IsEnabled require a date
        /// strictly after it.
        /// </summary>
        public DateTime MinimumDate
        {
            get => (DateTime) GetValue(MinimumDateProperty);
            set => SetValue(MinimumDateProperty, value);
        }

        /// <summary>
        /// Exclusive upper bound, used the same way as MinimumDate.
        /// </summary>
        public DateTime MaximumDate
        {
            get => (DateTime) GetValue(MaximumDateProperty);
            set => SetValue(MaximumDateProperty, value);
        }

        /// <summary>
        /// Treats the parameter as a day number with Monday 1 and Sunday 7; int.Parse throws on a
        /// non-numeric value. Sunday's DayOfWeek 0 is mapped to 7 so the week runs Monday to
        /// Sunday: from a Sunday, "1" gives 1 - 7 = -6 days, the Monday before; from a Wednesday,
        /// "5" gives 5 - 3 = +2, Friday. A new Command is built on each read of the property.
        /// </summary>
        public Command NavigateDateCommand => new Command<string>(parameter =>
        {
            var changeDays = int.Parse(parameter) - ((int) Date.DayOfWeek == 0 ? 7 : (int) Date.DayOfWeek);
            DateCommand.Execute(Date.AddDays(changeDays));
        });

        /// <summary>
        /// "Prev" moves back seven days; any other parameter, null included, moves forward.
        /// DateCommand runs only when the new date lies strictly between the bounds, otherwise
        /// nothing is requested. UpdateUI runs either way.
        /// </summary>
        public Command NavigateWeekCommand => new Command<string>(parameter =>
        {
            var date = parameter == "Prev" ? Date.AddDays(-7) : Date.AddDays(7);
            if (date > MinimumDate && date < MaximumDate)
            {
                DateCommand.Execute(date);
            }

            UpdateUI();
        });

        /// <summary>
        /// SelectedDay and the week computed in OnDatePropertyChanging both derive from this value.
        /// </summary>
        public DateTime Date
        {
            get => (DateTime) GetValue(DateProperty);
            set => SetValue(DateProperty, value);
        }

        /// <summary>
        /// Monday of Date's week at midnight, set in OnDatePropertyChanging; Dinsdag through Zondag
        /// are the next six days. They are plain auto-properties without change notification, so
        /// controls reflect them only when UpdateUI runs.
        /// </summary>
        public DateTime Maandag { get; set; }

        public DateTime Dinsdag { get; set; }

        public DateTime Woensdag { get; set; }

        public DateTime Donderdag { get; set; }

        public DateTime Vrijdag { get; set; }

        public DateTime Zaterdag { get; set; }

        public DateTime Zondag { get; set; }

        /// <summary>
        /// Day-of-month numbers of the seven dates above, shown as label texts; across a month end
        /// they wrap, e.g. 30, 31, 1, 2, 3, 4, 5.
        /// </summary>
        public int Ma { get; set; }

        public int Di { get; set; }

        public int Wo { get; set; }

        public int Do { get; set; }

        public int Vr { get; set; }

        public int Za { get; set; }

        public int Zo { get; set; }


        /// <summary>
        /// Raw DayOfWeek, so Sunday is 0 and Saturday 6; UpdateUI compares against these values.
        /// </summary>
        public int SelectedDay => (int) Date.DayOfWeek;

        public NavigatorView()
        {
            InitializeComponent();
            // The view binds to its own properties.
            BindingContext = this;
            // Follows the CurrentThemeName resource, so a theme switch updates CurrentTheme and
            // repaints the strip.
            SetDynamicResource(CurrentThemeProperty, "CurrentThemeName");
        }

        private void UpdateUI()
        {
            // Only the selected weekday's marker is visible.
            rbMa.IsVisible = SelectedDay == 1;
            rbDi.IsVisible = SelectedDay == 2;
            rbWo.IsVisible = SelectedDay == 3;
            rbDo.IsVisible = SelectedDay == 4;
            rbVr.IsVisible = SelectedDay == 5;
            rbZa.IsVisible = SelectedDay == 6;
            rbZo.IsVisible = SelectedDay == 0;

            // Today's cell gets the accent background whatever is selected; other cells take the
            // theme's inverted background, fetched by name on each call so it follows the current
            // theme.
            rbMa.BackgroundColor = Maandag.Date == DateTime.Now.Date
                ? Colors.PrimaryAccent
                : Styles.GetThemeColorFromString("InvertedBackgroundColor");
            rbDi.BackgroundColor = Dinsdag.Date == DateTime.Now.Date
                ? Colors.PrimaryAccent
                : Styles.GetThemeColorFromString("InvertedBackgroundColor");
            rbWo.BackgroundColor = Woensdag.Date == DateTime.Now.Date
                ? Colors.PrimaryAccent
                : Styles.GetThemeColorFromString("InvertedBackgroundColor");
            rbDo.BackgroundColor = Donderdag.Date == DateTime.Now.Date
                ? Colors.PrimaryAccent
                : Styles.GetThemeColorFromString("InvertedBackgroundColor");
            rbVr.BackgroundColor = Vrijdag.Date == DateTime.Now.Date
                ? Colors.PrimaryAccent
                : Styles.GetThemeColorFromString("InvertedBackgroundColor");
            rbZa.BackgroundColor = Zaterdag.Date == DateTime.Now.Date
                ? Colors.PrimaryAccent
                : Styles.GetThemeColorFromString("InvertedBackgroundColor");
            rbZo.BackgroundColor = Zondag.Date == DateTime.Now.Date
                ? Colors.PrimaryAccent
                : Styles.GetThemeColorFromString("InvertedBackgroundColor");

            lblMa.TextColor = DayTextColorSelector(1, Maandag);
            lblDi.TextColor = DayTextColorSelector(2, Dinsdag);
            lblWo.TextColor = DayTextColorSelector(3, Woensdag);
            lblDo.TextColor = DayTextColorSelector(4, Donderdag);
            lblVr.TextColor = DayTextColorSelector(5, Vrijdag);
            lblZa.TextColor = DayTextColorSelector(6, Zaterdag);
            lblZo.TextColor = DayTextColorSelector(0, Zondag);

            // Bold marks the selected weekday, using the same Sunday-0 numbering as the markers.
            lblMa.FontAttributes = SelectedDay == 1 ? FontAttributes.Bold : FontAttributes.None;
            lblDi.FontAttributes = SelectedDay == 2 ? FontAttributes.Bold : FontAttributes.None;
            lblWo.FontAttributes = SelectedDay == 3 ? FontAttributes.Bold : FontAttributes.None;
            lblDo.FontAttributes = SelectedDay == 4 ? FontAttributes.Bold : FontAttributes.None;
            lblVr.FontAttributes = SelectedDay == 5 ? FontAttributes.Bold : FontAttributes.None;
            lblZa.FontAttributes = SelectedDay == 6 ? FontAttributes.Bold : FontAttributes.None;
            lblZo.FontAttributes = SelectedDay == 0 ? FontAttributes.Bold : FontAttributes.None;

            lblMa.Text = Ma.ToString();
            lblDi.Text = Di.ToString();
            lblWo.Text = Wo.ToString();
            lblDo.Text = Do.ToString();
            lblVr.Text = Vr.ToString();
            lblZa.Text = Za.ToString();
            lblZo.Text = Zo.ToString();

            // A day is enabled only strictly inside the bounds, compared at midnight: a
            // MinimumDate at 10:00 also disables its own day, since that day's midnight is
            // earlier.
            lblMa.IsEnabled = Maandag > MinimumDate && Maandag < MaximumDate;
            lblDi.IsEnabled = Dinsdag > MinimumDate && Dinsdag < MaximumDate;
            lblWo.IsEnabled = Woensdag > MinimumDate && Woensdag < MaximumDate;
            lblDo.IsEnabled = Donderdag > MinimumDate && Donderdag < MaximumDate;
            lblVr.IsEnabled = Vrijdag > MinimumDate && Vrijdag < MaximumDate;
            lblZa.IsEnabled = Zaterdag > MinimumDate && Zaterdag < MaximumDate;
            lblZo.IsEnabled = Zondag > MinimumDate && Zondag < MaximumDate;
        }

        /// <summary>
        /// Four cases: selected and today gives white, selected only the theme's inverted text
        /// colour, today only the primary colour, neither the default label colour. dayNumber uses
        /// Sunday-0 numbering, and selectedDay is the cell's own date, not the selected one.
        /// </summary>
        private Color DayTextColorSelector(int dayNumber, DateTime selectedDay)
        {
            return SelectedDay == dayNumber
                ? selectedDay.Date == DateTime.Now.Date
                    ? Colors.White
                    : Styles.GetThemeColorFromString("InvertedTextColor")
                : selectedDay.Date == DateTime.Now.Date
                    ? Colors.PrimaryDefault
                    : Styles.GetThemeColorFromString("DefaultLabelTextColor");
        }

        /// <summary>
        /// Stores the new bound and repaints so each day label's enabled state matches it.
        /// </summary>
        private static void OnMinimumDatePropertyChanging(BindableObject bindable, object oldValue, object newValue)
        {
            var navigatorView = (NavigatorView) bindable;
            if (oldValue != newValue)
            {
                navigatorView.MinimumDate = (DateTime) newValue;
                navigatorView.UpdateUI();
            }
        }

        /// <summary>
        /// Same as the minimum handler, for the upper bound.
        /// </summary>
        private static void OnMaximumDatePropertyChanging(BindableObject bindable, object oldValue, object newValue)
        {
            var navigatorView = (NavigatorView) bindable;
            if (oldValue != newValue)
            {
                navigatorView.MaximumDate = (DateTime) newValue;
                navigatorView.UpdateUI();
            }
        }

        /// <summary>
        /// Rebuilds the displayed week from the new Date: the start of its week with Monday as
        /// first day, then the seven consecutive dates and their day numbers.
        /// </summary>
        private static void OnDatePropertyChanging(BindableObject bindable, object oldValue, object newValue)
        {
            var navigatorView = (NavigatorView)bindable;
            if (oldValue != newValue)
            {
                navigatorView.Date = (DateTime)newValue;
                // Dropping the time makes the seven dates midnights, so they compare with today
                // and the bounds by day.
                var monday = navigatorView.Date.StartOfWeek(DayOfWeek.Monday).Date;
                navigatorView.Maandag = monday.AddDays(0);
                navigatorView.Dinsdag = monday.AddDays(1);
                navigatorView.Woensdag = monday.AddDays(2);
                navigatorView.Donderdag = monday.AddDays(3);
                navigatorView.Vrijdag = monday.AddDays(4);
                navigatorView.Zaterdag = monday.AddDays(5);
                navigatorView.Zondag = monday.AddDays(6);


                navigatorView.Ma = navigatorView.Maandag.Day;
                navigatorView.Di = navigatorView.Dinsdag.Day;
                navigatorView.Wo = navigatorView.Woensdag.Day;
                navigatorView.Do = navigatorView.Donderdag.Day;
                navigatorView.Vr = navigatorView.Vrijdag.Day;
                navigatorView.Za = navigatorView.Zaterdag.Day;
                navigatorView.Zo = navigatorView.Zondag.Day;
            }

            // Repaints even when the branch is skipped.
            navigatorView.UpdateUI();
        }
    }
}
