/*
 * Drives the agenda screen. On construction it builds one AfsprakenDagViewModel for every day of a
 * school-year period widened to whole weeks, plus one navigator entry for each Monday. Initialize
 * loads the selected week from the provider's cache, and InitializeAsync may wait and then
 * synchronize. Provider messages toggle IsBusy, set LastSynchronized and reload a single day from
 * cache after its data is updated. The day view models' pull-to-refresh and detail messages are
 * handled here as well. CleanUp has to be called to remove the connectivity handler and all
 * message subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Magister.Api.Enum;
using Magister.Api.EventArgs;
using Magister.Api.Extension;
using Magister.Api.Helper;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Enums;
using Magister.Core.Helper;
using Magister.Core.ViewModels.Base;
using Prism.Navigation;
using Xamarin.Forms;
using PrivilegeName = DravaRel.Models.Entities.Accounts.PrivilegeName;
using AccessType = DravaRel.Models.Entities.Accounts.AccessType;
using Magister.Core.Interfaces;
using Plugin.Connectivity.Abstractions;
using DravaRel.Utils;

namespace Magister.Core.ViewModels
{
    public class AfsprakenViewModel : BaseViewModel
    {
        private readonly IUserContextService userContextService;
        private readonly IAfsprakenProvider afsprakenProvider;
        private readonly IMessengerService messengerService;
        private readonly IDateTimeService dateTimeService;

        /// <summary>
        /// A day counts as stale once this many minutes have passed since its oldest LastRefreshed.
        /// </summary>
        private const int REFRESH_TIMEOUT = 10; // Minuten

        private Command gotoVandaagCommand;
        private Command gotoDateCommand;
        private Command nieuweAfspraakCommand;
        private Command activateDatePickerCommand;

        private DateTime selectedDate;
        private DateTime lastSynchronized;
        private List<AfsprakenDagViewModel> afspraakDagViewModelCollection;
        private List<NavigatorWeekViewModel> navigatorWeekViewModelCollection;
        private DateTime minimumDate;
        private DateTime maximumDate;

        public List<AfsprakenDagViewModel> AfspraakDagViewModelCollection
        {
            get => afspraakDagViewModelCollection;
            set
            {
                if (Equals(AfspraakDagViewModelCollection, value))
                {
                    return;
                }

                afspraakDagViewModelCollection = value;
                // SelectedDayIndex is looked up in this list, so it changes together with the
                // list.
                OnPropertyChanged(nameof(SelectedDayIndex));
                OnPropertyChanged(nameof(AfspraakDagViewModelCollection));
            }
        }

        public List<NavigatorWeekViewModel> NavigatorWeekViewModelCollection
        {
            get => navigatorWeekViewModelCollection;
            set
            {
                if (Equals(NavigatorWeekViewModelCollection, value))
                {
                    return;
                }

                navigatorWeekViewModelCollection = value;
                OnPropertyChanged(nameof(NavigatorWeekViewModelCollection));
            }
        }

        public DateTime MinimumDate
        {
            get => minimumDate;
            set
            {
                if (minimumDate.Equals(value))
                {
                    return;
                }

                minimumDate = value;
                OnPropertyChanged(nameof(MinimumDate));
            }
        }

        public DateTime MaximumDate
        {
            get => maximumDate;
            set
            {
                if (maximumDate.Equals(value))
                {
                    return;
                }

                maximumDate = value;
                OnPropertyChanged(nameof(MaximumDate));
            }
        }

        public DateTime SelectedDate
        {
            get => selectedDate;
            set
            {
                if (selectedDate == value)
                {
                    return;
                }

                // HandleDateChange runs before the field is updated, so inside it SelectedDayIndex
                // still refers to the previously selected date.
                HandleDateChange(value.Date);

                // Only the date part is stored. The equality check above compares full values, so
                // the same day with a different time still passes through and runs
                // HandleDateChange again.
                selectedDate = value.Date;
                OnPropertyChanged(nameof(DisplayDate));
                OnPropertyChanged(nameof(SelectedDayIndex));
                OnPropertyChanged(nameof(SelectedDate));
            }
        }

        public string DisplayDate
        {
            get
            {
                // Compared with DateTime.Today directly rather than with dateTimeService. The day
                // and month names come from the current culture.
                if (SelectedDate == DateTime.Today)
                {
                    return "vandaag";
                }
                if (SelectedDate.Year == DateTime.Today.Year)
                {
                    return SelectedDate.ToString("dddd dd MMMM");
                }
                return SelectedDate.ToString("dddd dd MMMM yyyy");
            }
        }

        public int SelectedDayIndex
        {
            get
            {
                // Returns 0 both for the first day and for a date that is not in the list.
                var dag = AfspraakDagViewModelCollection.FirstOrDefault(x => x.Date == SelectedDate.Date);
                if (dag != null)
                {
                    return AfspraakDagViewModelCollection.IndexOf(dag);
                }
                return 0;
            }
            set
            {
                if (SelectedDayIndex == value)
                {
                    return;
                }

                // An index outside the list throws ArgumentOutOfRangeException. Setting
                // SelectedDate goes through its setter, including HandleDateChange.
                var selectedDate = AfspraakDagViewModelCollection[value];
                SelectedDate = selectedDate.Date;

                OnPropertyChanged(nameof(SelectedDayIndex));
            }
        }

        public DateTime LastSynchronized
        {
            get => lastSynchronized;
            set
            {
                if (lastSynchronized.Equals(value))
                {
                    return;
                }

                // LastSynchronizedDisplay is formatted from this value, so it is raised as well.
                SetProperty(ref lastSynchronized, value);
                RaisePropertyChanged(() => LastSynchronizedDisplay);
                OnPropertyChanged(nameof(LastSynchronizedDisplay));
            }
        }

        public string LastSynchronizedDisplay => CalendarHelper.FormatLastSynchronized(LastSynchronized);

        public Command GotoVandaagCommand => gotoVandaagCommand;

        public Command GotoDateCommand => gotoDateCommand;

        public Command NieuweAfspraakCommand => nieuweAfspraakCommand;

        public Command ActivateDatePickerCommand => activateDatePickerCommand;

        /// <summary>
        /// Re-evaluated by the connectivity handler and by UpdateUIProperties.
        /// </summary>
        public bool CanCreateAfspraak => IsConnected && HeeftAfspraakMakenRecht();

        public AfsprakenViewModel(
            IAfsprakenProvider afsprakenProvider,
            IUserContextService userContextService, 
            IMessengerService messengerService,
            IDateTimeService dateTimeService)
        {
            this.afsprakenProvider = afsprakenProvider ?? throw new ArgumentNullException(nameof(afsprakenProvider));
            this.userContextService = userContextService ?? throw new ArgumentNullException(nameof(userContextService));
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));
            this.dateTimeService = dateTimeService ?? throw new ArgumentNullException(nameof(dateTimeService));

            // Connectivity is a static source, so the handler keeps this instance referenced until
            // CleanUp removes it.
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            // Provider messages control the busy state, the sync time and cache reloads. The day
            // view models' messages come from the instances created below.
            messengerService.Subscribe<AfsprakenProvider>(
                this,
                AfsprakenProvider.MESSAGE_STARTED_SYNCHRONIZING,
                HandleStartingSynchronize
            );
            messengerService.Subscribe<AfsprakenProvider>(
                this,
                AfsprakenProvider.MESSAGE_FINISHED_SYNCHRONIZING,
                HandleFinishedSynchronize
            );
            messengerService.Subscribe<AfsprakenProvider, DateTime>(
                this,
                AfsprakenProvider.MESSAGE_CACHE_UPDATED,
                HandleEndSynchronizingMessage
            );

            messengerService.Subscribe<AfsprakenDagViewModel, DateTime>(
                this,
                AfsprakenDagViewModel.MESSAGE_PULLED_TO_REFRESH,
                HandlePulledToRefreshMessage
            );
            messengerService.Subscribe<AfsprakenDagViewModel, AgendaItemViewModel>(
                this,
                AfsprakenDagViewModel.MESSAGE_CONTINUE_TO_DETAIL,
                HandleContinueToDetailMessage
            );

            AfspraakDagViewModelCollection = new List<AfsprakenDagViewModel>();
            NavigatorWeekViewModelCollection = new List<NavigatorWeekViewModel>();

            // The backing field is set directly, so the setter's HandleDateChange and
            // notifications do not run during construction.
            selectedDate = this.dateTimeService.Today;

            // De eerste en laatste datum wat beschikbaar is maximaal, en kan niet verder gaan dan de
            // de eerste week van vorig schooljaar, en de laatste week van dit schooljaar
            var eersteDatum = DateTimeHelper.GetPeriodeJaar(SelectedDate);
            // The period is widened to start on a Monday and end on a Sunday, so both the day list
            // and the navigator cover whole weeks.
            eersteDatum.Begin = DateTimeExtensions.StartOfWeek(eersteDatum.Begin, DayOfWeek.Monday);
            eersteDatum.End = eersteDatum.End.EndOfWeek(DayOfWeek.Sunday);

            MinimumDate = eersteDatum.Begin;
            MaximumDate = eersteDatum.End;

            // Maak voor iedere dag ervoor, erna en vandaag in het schooljaar een DagViewModel aan, lekker makkelijk.
            CreateAfsprakenDagViewModels(eersteDatum);

            InitializeCommands();
        }

        public override async Task InitializeAsync(object parameter)
        {
            // A DateTime parameter never forces a fetch. Otherwise Convert.ToBoolean decides: null
            // gives false, true gives true, and a string that is not a boolean throws
            // FormatException.
            var forceDataFetch = !(parameter is DateTime) && Convert.ToBoolean(parameter);

            // The two-second delay only happens when the selected day already shows cached items
            // and no fetch is forced.
            if (AfspraakDagViewModelCollection[SelectedDayIndex].Afspraken.Any() && forceDataFetch == false)
            {
                // indien in cache beschikbaar dan pas doen, anders zien we een blanco scherm (niks te zien).
                await Task.Delay(TimeSpan.FromSeconds(2));
            }
            
            var period = DateTimeHelper.GetPeriodForNrOfWeeks(SelectedDate, 1);

            // Synchronizes the selected week when forced, or when online and the week is stale or
            // no day view models exist.
            if ((IsConnected && (ShouldRefreshForPeriod(period) || !AfspraakDagViewModelCollection.Any())) || forceDataFetch)
            {
                // Refresh the UI direct after opening this View
                await Synchronize(period);
            }
        }

        public override void Initialize(object parameter)
        {
            // Parameter is null of een DateTime
            base.Initialize(parameter);

            LogTitle = "Afspraken";

            // Any parameter other than null or a DateTime leaves the previously selected date
            // unchanged.
            if (parameter == null)
            {
                // Als er niets naar de view is gestuurd, dan reset de selectedDate naar vandaag
                selectedDate = DateTime.Today;
            }
            if (parameter is DateTime dateTime)
            {
                selectedDate = dateTime;
            }

            var period = DateTimeHelper.GetPeriodForNrOfWeeks(SelectedDate, 1);

            // MinValue is the fallback time for days with no cached items, so those days stay
            // stale and are picked up by the next refresh check.
            UpdateDagViewModelsFromCache(period, DateTime.MinValue);
        }

        public override void CleanUp()
        {
            // Reverses every subscription made in the constructor, so messages stop reaching this
            // instance after CleanUp.
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            messengerService.Unsubscribe<AfsprakenProvider>(this, AfsprakenProvider.MESSAGE_STARTED_SYNCHRONIZING);
            messengerService.Unsubscribe<AfsprakenProvider>(this, AfsprakenProvider.MESSAGE_FINISHED_SYNCHRONIZING);
            messengerService.Unsubscribe<AfsprakenProvider, DateTime>(this, AfsprakenProvider.MESSAGE_CACHE_UPDATED);

            messengerService.Unsubscribe<AfsprakenDagViewModel, DateTime>(
                this, 
                AfsprakenDagViewModel.MESSAGE_PULLED_TO_REFRESH
            );
            messengerService.Unsubscribe<AfsprakenDagViewModel, AgendaItemViewModel>(
                this, 
                AfsprakenDagViewModel.MESSAGE_CONTINUE_TO_DETAIL
            );

            base.CleanUp();
        }

        private void HandleDateChange(DateTime newDate)
        {
            // Workaround zodat we naar de bindable properties kunnen wijzen naar eerste, latste datum
            if (SelectedDayIndex == 0)
            {
                return;
            }

            // Refresh data of datum uit het cache laden
            var toPeriod = new Period(newDate.Date, newDate.AddDays(1).AddMilliseconds(-1));
            if (ShouldRefreshForPeriod(toPeriod))
            {
                // Voer synchronisatie uit in de achtergrond zodat we direct resultaat zien van ons
                // ophalen uit disk cache
                Device.BeginInvokeOnMainThread(async () => await Synchronize(DateTimeHelper.GetPeriodForWeek(newDate.Date)));
            }
        }

        private bool ShouldRefreshForPeriod(Period period)
        {
            if (!IsConnected || SelectedDayIndex == 0)
            {
                // Indien niet connected of we kijken naar de eerste dag, dan niet verversen
                return false;
            }

            var dagViewModels = AfspraakDagViewModelCollection.Where(x =>
                x.Date >= period.Begin.Date && x.Date <= period.End.Date).ToList();

            // Dates with no matching day view model always ask for a refresh.
            if (dagViewModels == null || dagViewModels.Count == 0)
            {
                return true;
            }

            // For example, if the oldest day was refreshed at 09:00, the period is due again from
            // 09:10 on.
            var next = dagViewModels.Min(dag => dag.LastRefreshed).AddMinutes(REFRESH_TIMEOUT);

            return next <= DateTime.Now;
        }

        private bool HeeftAfspraakMakenRecht() =>
            userContextService.HasPrivilege(PrivilegeName.Kalender, AccessType.Write);

        private void InitializeCommands()
        {
            // Stuurt bind-able properties aan om de huidige datum en de referenties aan alle
            // DagViewModels te updaten
            gotoVandaagCommand = new Command(() => { SelectedDate = DateTime.Now.Date; });
            gotoDateCommand = new Command(date =>
            {
                // The parameter must be a DateTime, otherwise the cast throws.
                SelectedDate = (DateTime) date;
            });

            // Gaat naar het EditAfspraak scherm voor het maken van nieuwe afspraken.
            nieuweAfspraakCommand = new Command(() =>
            {
                var date = SelectedDate.Date;

                // The new appointment starts on the selected date at the current hour plus one: at
                // 14:37 it starts at 15:00. At 23:xx it rolls over to 00:00 on the next day. The
                // start is then converted to UTC.
                var startDate = date.AddHours(DateTime.Now.TimeOfDay.Hours + 1);
                var vanTijd = startDate.ToUniversalTime();

                var createdAfspraak = Afspraak.CreateDefaultPersoonlijkeAfspraak(vanTijd);

                NavigationService.NavigateToPageModalAsync(
                    Pages.EditAfspraak,
                    createdAfspraak
                );
            },
            () => CanCreateAfspraak);

            // Refresh de properties omdat de datepicker gebruikt wordt voor bepaalde bindings
            activateDatePickerCommand = new Command(() =>
            {
                RaisePropertyChanged(() => ActivateDatePickerCommand);
            });
        }

        private void CreateAfsprakenDagViewModels(Period period)
        {
            // The lists are cleared in place, so their setters do not fire and no change
            // notification is raised.
            while (AfspraakDagViewModelCollection.Count > 0)
            {
                AfspraakDagViewModelCollection.RemoveAt(0);
            }
            while (NavigatorWeekViewModelCollection.Count > 0)
            {
                NavigatorWeekViewModelCollection.RemoveAt(0);
            }

            // Both ends are inclusive, so every day from Begin to End gets a view model, and each
            // Monday also gets a navigator entry.
            for (var datum = period.Begin.Date; datum <= period.End.Date; datum = datum.AddDays(1))
            {
                var viewModel = new AfsprakenDagViewModel(datum, messengerService);
                AfspraakDagViewModelCollection.Add(viewModel);

                // Maak ook items aan voor de navigator
                if (datum.Date == DateTimeExtensions.StartOfWeek(datum, DayOfWeek.Monday).Date)
                {
                    NavigatorWeekViewModelCollection.Add(new NavigatorWeekViewModel {Date = datum});
                }
            }
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            RaisePropertyChanged(() => CanCreateAfspraak);
        }

        private void HandleStartingSynchronize(IAfsprakenProvider sender)
        {
            // IsBusy also makes Synchronize return early, so further sync requests are skipped
            // while one is running.
            IsBusy = true;
        }

        private void HandleFinishedSynchronize(IAfsprakenProvider sender)
        {
            // Update de LastSynchronized properties negeer het argument dat aan deze methode wordt gegeven
            LastSynchronized = DateTime.Now;
            IsBusy = false;
        }

        private void HandleEndSynchronizingMessage(IAfsprakenProvider sender, DateTime day)
        {
            // Voer de UI-updates uit die corresponderen met de nieuweste items van Afspraken
            var period = new Period(
                day.ToLocalTime().Date,
                day.ToLocalTime().Date.AddDays(1).AddMilliseconds(-1)
            );
            // DateTime.Now is the fallback time for the reloaded day if it has no cached items.
            UpdateDagViewModelsFromCache(period, DateTime.Now);
        }

        private async void HandlePulledToRefreshMessage(AfsprakenDagViewModel sender, DateTime day)
        {
            // Offline pulls are ignored; the day view model has already reset its own refresh
            // flag.
            if (!IsConnected) return;

            var period = new Period(day.Date, day.AddDays(1).Date.AddMilliseconds(-1));
            await Synchronize(period);
        }

        private async void HandleContinueToDetailMessage(AfsprakenDagViewModel sender, AgendaItemViewModel agendaItem)
        {
            // Only the two identifiers are passed to the detail page, as a tuple.
            var arguments = (agendaItem.AfspraakId, agendaItem.MaatregelId);

            await NavigationService.NavigateToPageAsync(
                Pages.Afspraak,
                arguments
            );
        }

        private async Task Synchronize(Period period)
        {
            // No sync runs after CleanUp or while the provider reports one in progress.
            if (IsCleanedUp || IsBusy)
            {
                return;
            }

            var huidigePersoonId = userContextService.HuidigKindPersoonId;
            var accountId = userContextService.AccountId;

            // Exceptions from the provider call are handled by the helper, using the dialog,
            // account and authentication services.
            await ServiceCallHelper.HandleProviderCallExceptions(
                afsprakenProvider.Synchronize(huidigePersoonId, accountId, period),
                DialogService, UserAccountsProvider, AuthenticateService, userContextService
            );
        }

        private void UpdateUIProperties(Period period)
        {
            // The header shows the selected day's refresh time, not the time of the whole period.
            LastSynchronized = AfspraakDagViewModelCollection
                .FirstOrDefault(x => x.Date == SelectedDate.Date).LastRefreshed;

            RaisePropertyChanged(() => CanCreateAfspraak);

            NieuweAfspraakCommand?.ChangeCanExecute();

            // Update deze ook zodat het indexChanged event op het CaroussellView niet opnieuw wordt afgevuurd
            RaisePropertyChanged(() => SelectedDate);
        }

        private void UpdateDagViewModelsFromCache(Period period, DateTime synchronized)
        {
            var lastSynchronized = synchronized;

            var cached = afsprakenProvider.GetCached(userContextService.AccountId, period);
            if (cached.Count > 0)
            {
                // When cached items exist, their oldest sync time replaces the fallback and is
                // applied to every day in the period, including days that end up empty.
                lastSynchronized = cached.Min(a => a.LastSynchronized);
            }

            // Update de ViewModels en stel de afspraken in op de correcte dag
            for (var datum = period.Begin.Date; datum <= period.End.Date; datum = datum.AddDays(1))
            {
                var viewModel = GetViewForDate(datum);
                // An appointment that spans several days matches each of them through ContainsDay,
                // so it appears on each day.
                var afsprakenViewModels = AfspraakViewModelMapper.ToViewModel(cached.Where(afspraak =>
                    afspraak.ContainsDay(datum)
                ).ToList());

                // This tuple matches the cast in AfsprakenDagViewModel.Initialize.
                viewModel.Initialize((afsprakenViewModels, lastSynchronized));
            }

            UpdateUIProperties(period);
        }

        private AfsprakenDagViewModel GetViewForDate(DateTime date)
        {
            var afsprakenViewModel = AfspraakDagViewModelCollection.FirstOrDefault(x => x.Date == date.Date);
            if (afsprakenViewModel == null)
            {
                // A date outside the pre-built range gets a new day view model appended at the end
                // of the list, without any change notification.
                afsprakenViewModel = new AfsprakenDagViewModel(date, messengerService);
                AfspraakDagViewModelCollection.Add(afsprakenViewModel);
            }

            return afsprakenViewModel;
        }
    }
}
