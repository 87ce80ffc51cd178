/*
 * Drives the start screen. It shows the current and next appointment, today's and the next working
 * day's schedule changes, the newest unread announcements and the upcoming birthdays. A timer and
 * pull-to-refresh push into a shared subject. That subject turns each push into a three-week date
 * range and runs one command, which reloads appointments (and announcements when the user holds
 * the privilege) and then recomputes the derived properties on the main thread. Two DynamicData
 * pipelines feed the bound birthday and announcement collections. IsBusy mirrors the command,
 * gates the navigation commands and drops refresh ticks while true. The timer starts in Initialize
 * and OnNavigatedTo and stops on leaving, sleeping or disposal.
 */
using DynamicData;
using DynamicData.Binding;

using DravaRel.Models;
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Accounts;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Entities.Personen;
using DravaRel.Models.Extensions;
using DravaRel.Utils;
using DravaRel.Utils.Services;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;
using DravaRel.ViewModels.Extensions;

using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

using DravaRel.Models.Entities.Mededelingen;
using Prism.Navigation;
using ReactiveUI;


using Xamarin.Essentials;
using Xamarin.Forms.Internals;

namespace DravaRel.ViewModels
{
    public class StartViewModel : ViewModelBase
    {
        /// <summary>
        /// Used both for the width of the loaded date range and as the seven-day look-ahead window
        /// for VolgendeAfspraak.
        /// </summary>
        private const int DaysPerWeek = 7;
        /// <summary>
        /// Seconds between automatic refresh ticks of the timer.
        /// </summary>
        private const int AutoRefreshInterval = 30;

        /// <summary>
        /// Each value is the forceRefresh flag: true from pull-to-refresh, false from timer ticks,
        /// which may use cached data.
        /// </summary>
        private readonly Subject<bool> refreshSubject = new Subject<bool>();
        /// <summary>
        /// Null while the timer is stopped; only read and written under the lock in StartTimer and
        /// StopTimer.
        /// </summary>
        private IDisposable timerSubscription;
        /// <summary>
        /// Holds at most the four birthdays loaded in Initialize, keyed by each Leerling's hash
        /// code.
        /// </summary>
        private readonly ISourceCache<Leerling, int> jarigenCache = new SourceCache<Leerling, int>(m => m.GetHashCode());

        public StartViewModel(IModel model, IServices services) : base(model, services)
        {
            // Takes (range start, range end, forceRefresh) and completes only after every update
            // it subscribes to has finished.
            var mededelingenChangeCommand = ReactiveCommand.CreateFromObservable((ValueTuple<DateTime, DateTime, bool> range) =>
            {
                // Item3 passes forceRefresh through, so pull-to-refresh bypasses cached
                // announcements.
                var mededelingenObservable = Model.Mededelingen.UpdateMededelingen(range.Item3)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Do(_ =>
                    {
                        RaisePropertyChanged(() => HasMededelingen);
                        RaisePropertyChanged(() => HasCurrentUnreadMededelingen);
                    })
                    .ToObservableException();

                var afsprakenObservable = Model.Afspraken.UpdateAfsprakenAsync(range.Item1, range.Item2, range.Item3)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Do(_ =>
                    {
                        // ClosestWorkingDay, not the calendar date, is used, so when today is not
                        // a business day the count comes from the next business day's group; a
                        // missing group counts as 0.
                        var todayGroep = Model.Afspraken.AfsprakenGroepen.FirstOrDefault(g => g.Day.Date == ClosestWorkingDay);
                        WijzigingenVandaag = todayGroep?.Count(m => m.WijzigingType != WijzigingType.Unchanged) ?? 0;

                        var nextGroep = Model.Afspraken.AfsprakenGroepen.FirstOrDefault(g => g.Day.Date == NextWorkingDay);
                        WijzigingenNextBusinessDay = nextGroep?.Count(r => r.WijzigingType != WijzigingType.Unchanged) ?? 0;

                        var currentGroep = Model.Afspraken.AfsprakenGroepen.FirstOrDefault(groep => groep.Day.Date == AppDateTime.Today);
                        // Only non-cancelled appointments running right now on today's calendar
                        // date qualify; when several overlap, the one with the highest
                        // Onderwijstijd wins, and null results when none qualifies.
                        HuidigeAfspraak = (currentGroep?.Where(afspraak => afspraak.Period.IsNow && !(afspraak.WijzigingType == WijzigingType.Cancelled)).OrderByDescending(afspraak => afspraak.Onderwijstijd))?.FirstOrDefault();

                        // Candidates are appointments that have not started yet, beginning before
                        // today plus seven days, and not cancelled.
                        var nextAfspraken =
                            Model.Afspraken.AfsprakenGroepen
                            .Where(groep => groep.Day >= AppDateTime.Today)
                            .SelectMany(groep => groep.Where(t => !t.Period.IsNowOrInThePast))
                            .Where(afspraak => afspraak.Period.Begin < AppDateTime.Today.AddDays(DaysPerWeek) &&
                                              !(afspraak.WijzigingType == WijzigingType.Cancelled));

                        // Earliest start wins; ties on start time go to the highest Onderwijstijd.
                        VolgendeAfspraak = nextAfspraken.OrderBy(afspraak => afspraak.Period.Begin).ThenByDescending(afspraak => afspraak.Onderwijstijd).FirstOrDefault();

                        // These depend on the clock rather than on loaded data, so they are
                        // re-raised on every refresh even when HuidigeAfspraak itself did not
                        // change.
                        RaisePropertyChanged(() => HuidigeAfspraakProgress);
                        RaisePropertyChanged(() => GreetingMessage);
                        RaisePropertyChanged(() => Today);
                    })
                    .ToObservableException();

                // Observable.If reads the privilege when subscribed and yields an empty sequence
                // without it. TakeLast(1) waits for both merged sources to complete and passes on
                // at most one item.
                var seqObservable = afsprakenObservable.Merge(Observable.If(() => HasMededelingenPrivilege, mededelingenObservable)).TakeLast(1);

                // The item left over is handed to the default error handler, then mapped to Unit.
                return seqObservable.SelectMany(async ex =>
                {
                    await Services.DefaultOnErrorAsync().Invoke(ex);
                    return Unit.Default;
                });
            });

            // While the command runs, IsBusy disables the navigation commands and makes the
            // refresh pipeline drop incoming ticks.
            mededelingenChangeCommand.IsExecuting.Subscribe(isBusy => IsBusy = isBusy).DisposeWith(Subscriptions);

            // Disposing Subscriptions also stops the timer.
            Disposable.Create(StopTimer).DisposeWith(Subscriptions);

            // The Where filter on IsBusy drops a tick that arrives during a refresh or during a
            // navigation that set IsBusy; the drop is not queued.
            refreshSubject
                .ObserveOn(RxApp.MainThreadScheduler)
                .Where(_ => !IsBusy)
                .Select(forceRefresh =>
                {
                    // The range runs from the Monday one week back to the Sunday of next week, 21
                    // days. For a Wednesday, weekMonday is two days earlier; the start is 7 days
                    // before it and the end is 13 days after it.
                    var weekMonday = AppDateTime.Now.Date.StartOfWeek(DayOfWeek.Monday);

                    return (weekMonday.AddDays(-DaysPerWeek),
                            weekMonday.AddDays(DaysPerWeek + DaysPerWeek - 1),
                            forceRefresh);
                })
                .InvokeCommand(mededelingenChangeCommand)
                .DisposeWith(Subscriptions);

            // Sorts the cached birthdays by NextBirthday into FirstJarigen. The sort and bind
            // arguments are reset thresholds, above which a full reset replaces individual
            // changes.
            jarigenCache
                .Connect()
                .Sort(SortExpressionComparer<Leerling>.Ascending(m => m.NextBirthday), SortOptimisations.None, 100)
                .Bind(out var firstJarigen, 25)
                .DoOnMainThread(_ => { })
                .Subscribe(changes =>
                {
                    // MoreJarigenCount reads FirstJarigen.Count, so it must be re-raised whenever
                    // the cache changes.
                    RaisePropertyChanged(() => MoreJarigenCount);
                    RaisePropertyChanged(() => HasMoreJarigen);
                    changes
                        .Where(c => c.Reason == ChangeReason.Refresh)
                        .Select(c => c.Current)
                        .ForEach(c =>
                        {
                            // A Refresh change keeps the same instance, so its date-dependent
                            // properties are re-raised for bindings to pick up.
                            c.RaisePropertyChanged(() => c.IsJarig);
                            c.RaisePropertyChanged(() => c.NextBirthday);
                        });

                    // Each newly added birthday gets its details fetched and then its photo;
                    // errors are logged rather than propagated.
                    changes
                        .Where(c => c.Reason == ChangeReason.Add)
                        .Select(c =>
                            Model.Personen.ExtendPersoonWithDetails(c.Current, false)
                            .Concat(Model.Personen.ExtendPersonWithFoto(c.Current, false))
                            .CatchLogOnError()
                        )
                        .Merge()
                        .Subscribe();
                })
                .DisposeWith(Subscriptions);

            // The out variable from Bind is only available here, so the get-only property is set
            // after the pipeline is built.
            FirstJarigen = firstJarigen;
        }

        /// <summary>
        /// Each read of these properties asks Commands.GetLogCommand for a command, so raising a
        /// property's name lets bindings re-read its CanExecute.
        /// </summary>
        public ICommand ProfileCommand => Commands.GetLogCommand(async () => await OnProfileTapped());

        public ICommand RoosterwijzigingenCommand => Commands.GetLogCommand(async () => await OnRoosterwijzigingenTapped(), () => HasRoosterWijzigingen);

        /// <summary>
        /// Cancelled appointments cannot be opened, nor can any appointment while busy.
        /// </summary>
        public ICommand AfspraakSelectedCommand => Commands.GetLogCommand<Afspraak>(async afspraak => await NavigateToDetail(afspraak), afspraak => !IsBusy && !(afspraak.WijzigingType == WijzigingType.Cancelled));

        public ICommand LeerlingSelectedCommand => Commands.GetLogCommand<Leerling>(async leerling => await NavigateToDetail(leerling), persoon => !IsBusy);

        public ICommand MededelingSelectedCommand => Commands.GetLogCommand<Mededeling>(async mededeling => await NavigateToMededeling(mededeling), mededeling => !IsBusy);

        public ICommand MededelingenCommand => Commands.GetLogCommand(NavigateToMededelingen, () => !IsBusy && HasMededelingen);

        public ICommand VerjaardagenCommand => Commands.GetLogCommand(NavigateToVerjaardagen, () => !IsBusy && JarigenCount > 0);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isBusy;

        /// <summary>
        /// The setter raises each command property so the UI re-evaluates their IsBusy-based
        /// CanExecute.
        /// </summary>
        public bool IsBusy
        {
            get => isBusy;
            internal set
            {
                if (isBusy == value)
                    return;

                isBusy = value;
                OnPropertyChanged(nameof(AfspraakSelectedCommand));
                OnPropertyChanged(nameof(LeerlingSelectedCommand));
                OnPropertyChanged(nameof(MededelingSelectedCommand));
                OnPropertyChanged(nameof(MededelingenCommand));
                OnPropertyChanged(nameof(VerjaardagenCommand));
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        public UserAccount User => Model.Accounts.ActiveUserAccount;

        /// <summary>
        /// Recomputed on each read from the current hour and the active user's Roepnaam.
        /// </summary>
        public string GreetingMessage => FormatGreetingMessage(AppDateTime.Now, User.Medewerker.Roepnaam);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Afspraak huidigeAfspraak;

        public Afspraak HuidigeAfspraak
        {
            get => huidigeAfspraak;
            private set
            {
                // Both HasHuidigeAfspraak and the progress depend on this value, so they are
                // raised with it.
                if (Equals(huidigeAfspraak, value))
                    return;

                huidigeAfspraak = value;
                OnPropertyChanged(nameof(HasHuidigeAfspraak));
                OnPropertyChanged(nameof(HuidigeAfspraakProgress));
                OnPropertyChanged(nameof(HuidigeAfspraak));
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Afspraak volgendeAfspraak;

        public Afspraak VolgendeAfspraak
        {
            get => volgendeAfspraak;
            private set
            {
                if (Equals(volgendeAfspraak, value))
                    return;

                volgendeAfspraak = value;
                OnPropertyChanged(nameof(HasVolgendeAfspraak));
                OnPropertyChanged(nameof(VolgendeAfspraak));
            }
        }

        public ReadOnlyObservableCollection<Leerling> FirstJarigen { get; }

        public bool HasHuidigeAfspraak => HuidigeAfspraak != null;

        public bool HasVolgendeAfspraak => VolgendeAfspraak != null;
        /// <summary>
        /// Zero shows the capitalized "none" resource in the default UI culture instead of the
        /// digit.
        /// </summary>
        public string JarigenCountText => JarigenCount == 0 ? AppResources.NoneLabel.FirstCharToUpper(CultureInfo.DefaultThreadCurrentUICulture) : JarigenCount.ToString();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int jarigenCount;
        /// <summary>
        /// The total number of birthdays returned by the model, not the cache size, which holds at
        /// most four.
        /// </summary>
        public int JarigenCount
        {
            get => jarigenCount;
            internal set
            {
                if (jarigenCount == value)
                    return;

                jarigenCount = value;
                OnPropertyChanged(nameof(VerjaardagenCommand));
                OnPropertyChanged(nameof(JarigenCountText));
                OnPropertyChanged(nameof(MoreJarigenCount));
                OnPropertyChanged(nameof(HasMoreJarigen));
                OnPropertyChanged(nameof(JarigenCount));
            }

        }

        /// <summary>
        /// For example, 10 birthdays with 4 shown gives 6 more.
        /// </summary>
        public int MoreJarigenCount => JarigenCount - FirstJarigen.Count;

        public bool HasMoreJarigen => MoreJarigenCount > 0;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int wijzigingenVandaag = 0;

        public int WijzigingenVandaag
        {
            get => wijzigingenVandaag;
            private set
            {
                if (wijzigingenVandaag == value)
                    return;

                wijzigingenVandaag = value;
                OnPropertyChanged(nameof(HasRoosterWijzigingen));
                OnPropertyChanged(nameof(RoosterwijzigingenCommand));
                OnPropertyChanged(nameof(WijzigingenVandaag));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int wijzigingenNextBusinessDay = 0;

        public int WijzigingenNextBusinessDay
        {
            get => wijzigingenNextBusinessDay;
            private set
            {
                if (wijzigingenNextBusinessDay == value)
                    return;

                wijzigingenNextBusinessDay = value;
                OnPropertyChanged(nameof(HasRoosterWijzigingen));
                OnPropertyChanged(nameof(RoosterwijzigingenCommand));
                OnPropertyChanged(nameof(WijzigingenNextBusinessDay));
            }
        }

        /// <summary>
        /// True when either today's or the next working day's group has at least one changed
        /// appointment.
        /// </summary>
        public bool HasRoosterWijzigingen => (WijzigingenVandaag + WijzigingenNextBusinessDay) > 0;

        public DateTime Today => AppDateTime.Today;

        public DateTime ClosestWorkingDay => AppDateTime.Today.CurrentOrNextBusinessDay();

        /// <summary>
        /// The day after ClosestWorkingDay, moved forward to a business day if needed.
        /// </summary>
        public DateTime NextWorkingDay => ClosestWorkingDay.AddDays(1).CurrentOrNextBusinessDay();

        /// <summary>
        /// Fraction of the current appointment already elapsed. For 9:00–10:00 at 9:15 this is 900
        /// s / 3600 s = 0.25. It is 0 when there is no current appointment or its period has zero
        /// or negative length.
        /// </summary>
        public double HuidigeAfspraakProgress => HasHuidigeAfspraak && HuidigeAfspraak.Period.End.Ticks > HuidigeAfspraak.Period.Begin.Ticks
                ? (AppDateTime.Now.Ticks - HuidigeAfspraak.Period.Begin.Ticks) / (double)(HuidigeAfspraak.Period.End.Ticks - HuidigeAfspraak.Period.Begin.Ticks) : 0d;

        public bool HasMededelingenPrivilege => User.HasPrivilege(PrivilegeName.ZieMededelingen, AccessType.Read, new[] { Rol.Leerling });

        /// <summary>
        /// Looks at all announcements in the model, whereas HasCurrentUnreadMededelingen looks only
        /// at the filtered top two.
        /// </summary>
        public bool HasMededelingen => Model.Mededelingen.MededelingenCollection.Any();

        public bool HasCurrentUnreadMededelingen => MededelingenCollection != null && MededelingenCollection.Any();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int aantalMededelingen = 0;

        public int AantalMededelingen
        {
            get => aantalMededelingen;
            private set
            {
                if (aantalMededelingen == value)
                    return;

                aantalMededelingen = value;
                OnPropertyChanged(nameof(AantalMededelingen));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ReadOnlyObservableCollection<Mededeling> mededelingenCollection;
        public ReadOnlyObservableCollection<Mededeling> MededelingenCollection
        {
            get => mededelingenCollection;
            internal set
            {
                // The collection is only assigned once in Initialize; the guard keeps repeated
                // assignments from raising change events.
                if (Equals(MededelingenCollection, value))
                    return;

                mededelingenCollection = value;
                OnPropertyChanged(nameof(HasCurrentUnreadMededelingen));
                OnPropertyChanged(nameof(MededelingenCollection));
            }
        }

        public override IObservable<Unit> Initialize(INavigationParameters parameters)
        {
            // Pull-to-refresh passes "refresh"; when it is absent, pulledToRefresh stays false.
            parameters.TryGetValue("refresh", out bool pulledToRefresh);

            // Hack to activate extended details for the current account
            Model.Personen.ExtendPersonWithFoto(Model.Accounts.ActiveUserAccount.Medewerker, false)
                .Subscribe(_ => { /* intentionally non implemented */ }, ErrorExtensions.LogOnError());

            // JarigenCount takes the full count, but only the first four are diffed into the
            // cache, which removes entries no longer among them.
            Model.Personen.GetJarigenAsync(pulledToRefresh)
                .DoOnMainThread(jarigen =>
                {
                    JarigenCount = jarigen.Count();
                    jarigenCache.EditDiff(jarigen.Take(4), false, true);
                })
                .SubscribeLogOnError();

            // The pipeline is built only on the first Initialize; later calls reuse the bound
            // collection, so subscriptions are not duplicated.
            if (MededelingenCollection == null)
            {
                // Initialize Mededelingen collection
                Model.Mededelingen.MededelingenCollection
                    .ToObservableChangeSet(x => x.GetHashCode())
                    .Do(_ => AantalMededelingen = Model.Mededelingen.MededelingenCollection.Count())
                    .AutoRefresh(mededeling => mededeling.IsGelezen)
                    .Filter(m => !m.IsGelezen)
                    .Filter(m => AppDateTime.Now.FallsWithin(new Period(m.Begin, m.End)))
                    .Sort(SortExpressionComparer<Mededeling>.Descending(m => m.Begin), SortOptimisations.None, 100)
                    .Top(2)
                    .Bind(out var collection, 25)
                    .OnItemAdded(md => Model.Mededelingen.ExtendMededelingWithDetails(md, pulledToRefresh).SubscribeLogOnError())
                    .Do(_ =>
                    {
                        RaisePropertyChanged(() => HasMededelingen);
                        RaisePropertyChanged(() => HasCurrentUnreadMededelingen);
                    })
                    .Subscribe()
                    .DisposeWith(Subscriptions);

                MededelingenCollection = collection;
            }

            // A forced refresh is pushed before the timer starts; the timer's immediate tick that
            // follows asks only for cached data.
            if (pulledToRefresh)
            {
                refreshSubject.OnNext(true);
            }

            // Starts auto-refresh, which also runs an immediate cached refresh; a second call
            // while running has no effect.
            StartTimer();

            return Observable.Return(Unit.Default);
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Leaving the page stops polling; returning restarts it through OnNavigatedTo with an
            // immediate tick.
            StopTimer();
            base.OnNavigatedFrom(parameters);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            StartTimer();
            base.OnNavigatedTo(parameters);
        }

        public override void OnSleep()
        {
            // Polling stops while the app sleeps.
            StopTimer();
            base.OnSleep();
        }

        //internal code

        public string FormatGreetingMessage(DateTime datetime, string name)
        {
            // Hours 0–11 give the morning text, 12–17 the afternoon text and 18–23 the evening
            // text; hour 18, for example, picks the evening text.
            var format = $"{ (datetime.Hour < 12
                    ? AppResources.GoodMorningText
                    : datetime.Hour >= 18 ? AppResources.GoodEveningText : AppResources.GoodAfternoonText) } {name}";

            // Trim removes the trailing space left when the name is empty or null.
            return format.Trim();
        }

        //event handling
        private Task OnProfileTapped() =>
            Services.UI.NavigationService.NavigateAsync(GetViewName<ProfielViewModel>(), NavigationParams.Empty);

        private async Task OnRoosterwijzigingenTapped()
        {
            await Services.UI.NavigationService.NavigateAsync(GetViewName<RoosterwijzigingenViewModel>(), NavigationParams.Empty);
        }

        private async Task NavigateToDetail(Afspraak afspraak)
        {
            IsBusy = true;

            // Appointments of type Onbekend do not navigate, but IsBusy is still set and cleared.
            if (afspraak.Type != AfspraakType.Onbekend)
            {
                await Services.UI.NavigationService.NavigateAsync(GetViewName<AfspraakDetailViewModel>(), new NavigationParameters { { "afspraak", afspraak } });
            }

            IsBusy = false;
        }

        private async Task NavigateToMededeling(Mededeling mededeling)
        {
            // IsBusy stays true for the duration of the navigation, blocking the other selection
            // commands.
            IsBusy = true;

            await Services.UI.NavigationService.NavigateAsync(GetViewName<MededelingDetailViewModel>(), new NavigationParameters { { "mededeling", mededeling } });

            IsBusy = false;
        }

        private async Task NavigateToMededelingen()
        {
            IsBusy = true;

            await Services.UI.NavigationService.NavigateAsync(GetViewName<MededelingenViewModel>(), NavigationParams.Empty);

            IsBusy = false;
        }

        private async Task NavigateToVerjaardagen()
        {
            IsBusy = true;

            await Services.UI.NavigationService.NavigateAsync(GetViewName<VerjaardagenViewModel>(), NavigationParams.Empty);

            IsBusy = false;
        }

        /// <summary>
        /// Opens the person dashboard with navigation that is not modal; unlike the other handlers
        /// it leaves IsBusy unchanged.
        /// </summary>
        private Task NavigateToDetail(Leerling leerling) =>
            Services.UI.NavigationService.NavigateAsync(GetViewName<PersoonDetailsDashboardViewModel>(), new NavigationParameters { { "deelnemer", leerling } }, useModalNavigation: false);

        private void StartTimer()
        {
            lock (this)
            {
                // StartWith emits a tick immediately, without waiting the first 30 seconds; every
                // tick maps to false, so timer refreshes may use cached data.
                timerSubscription ??= Observable.Interval(TimeSpan.FromSeconds(AutoRefreshInterval))
                    .StartWith(0L) // Start immediately
                    .Select(_ => false) // Cache enabled
                    .Subscribe(refreshSubject);
            }
        }

        private void StopTimer()
        {
            lock (this)
            {
                // Disposing ends the interval; clearing the field lets a later StartTimer create a
                // new one.
                timerSubscription?.Dispose();
                timerSubscription = null;
            }
        }
    }
}
