/*
 * Shows homework-like appointments for one week, grouped per day, and keeps them current. Choosing
 * a week sets SelectedDate and fills the lists straight from the provider's cache through
 * GetDataInternalAsync. It then schedules a delayed external fetch, which runs only for the last
 * date chosen and only when ShouldRefresh allows it. Both paths end in HandleCollection, which
 * drops results tagged with a date that is no longer selected. INSERT and UPDATE messages from
 * AfsprakenProvider swap changed items into the groups already shown.
 */
using Magister.Api;
using Magister.Api.Enum;
using Magister.Api.EventArgs;
using Magister.Api.Extension;
using Magister.Api.Helper;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Enums;
using Magister.Core.Interfaces;
using Magister.Core.ObservableCollection;
using Magister.Core.Resource;
using Magister.Core.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Magister.Core.ViewModels
{
    public class HuiswerkOverzichtViewModel : ViewModelCollection<Afspraak>, IInitializable
    {
        #region Properties              

        protected override string OriginId
        {
            get { return typeof(HuiswerkOverzichtViewModel).Name; }
        }
        DateTime selectedDate;
        public DateTime SelectedDate
        {
            get
            {
                return selectedDate;
            }
            set
            {
                if (DateTime.Equals(selectedDate, value))
                    return;
                selectedDate = value;
                // DisplayDate is derived from SelectedDate, so its change must be announced too or
                // the header keeps the old week.
                RaisePropertyChanged(nameof(DisplayDate));
                RaisePropertyChanged(nameof(SelectedDate));
            }
        }

        /// <summary>
        /// Dates passed to FireTimedExternalData, in call order. Each pending timer compares the
        /// last entry with SelectedDate. The first one that matches clears the list, so the later
        /// timers in the same burst find no match and skip the fetch.
        /// </summary>
        List<DateTime> DateQueue = new List<DateTime>();

        /// <summary>
        /// The view binds to these day groups. HandleCollection rebuilds them whole, while
        /// OnMessageUpdate replaces single items in place.
        /// </summary>
        public MagisterObservableCollection<HuiswerkGroupObservableCollection> GroupedCollection = new MagisterObservableCollection<HuiswerkGroupObservableCollection>();

        /// <summary>
        /// Builds a new command on each read. It navigates to the Huiswerk page with the tapped
        /// Afspraak as parameter and can always execute.
        /// </summary>
        public Command GotoDetailCommand
        {
            get
            {
                return new Command<Afspraak>(async (parameter) =>
                {
                    await navigationService.NavigateToPageAsync(Enums.Pages.Huiswerk, parameter, false);
                },
                (parameter) =>
                {
                    return true;
                });
            }
        }
        #endregion
        #region Timer refresh Header
        /// <summary>
        /// Time of the last allowed external refresh, keyed by the week number from
        /// DateTimeHelper.GetWeekOfYear; the key holds no year.
        /// </summary>
        Dictionary<int, DateTime> refreshedWeekDateTime = new Dictionary<int, System.DateTime>();
        /// <summary>
        /// Minutes that must pass before the same week may be fetched externally again; the
        /// constructor copies it into refreshTimeout.
        /// </summary>
        const int REFRESH_TIMEOUT = 5;

        #endregion
        #region Constructor

        readonly IAfsprakenProvider afsprakenProvider;
        readonly IUserContextService userContextService;
        readonly IMessengerService messengerService;

        public HuiswerkOverzichtViewModel(IAfsprakenProvider afsprakenProvider, IUserContextService userContextService, IMessengerService messengerService)
        {
            PageTitle = ViewResourceStrings.HUISWERKOVERZICHT;

            // Timer Settings
            refreshTimeout = HuiswerkOverzichtViewModel.REFRESH_TIMEOUT;

            // Service injection check
            this.afsprakenProvider = afsprakenProvider ?? throw new ArgumentNullException(nameof(afsprakenProvider));
            this.userContextService = userContextService ?? throw new ArgumentNullException(nameof(userContextService));
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));
            // Starts on the current week before any message can arrive.
            SelectedDate = DateTime.Now;

            // Both INSERT and UPDATE go to OnMessageUpdate, which only replaces items already
            // present, so an inserted item that is not yet shown is not added.
            messengerService.Subscribe<AfsprakenProvider, Afspraak>(this, MessageType.INSERT.ToString(), OnMessageUpdate);
            messengerService.Subscribe<AfsprakenProvider, Afspraak>(this, MessageType.UPDATE.ToString(), OnMessageUpdate);
        }

        #endregion


        /// <summary>
        /// Removes both constructor subscriptions; until this runs the messenger keeps delivering
        /// to this instance.
        /// </summary>
        public void UnHookEvents()
        {
            messengerService.Unsubscribe<AfsprakenProvider, Afspraak>(this, MessageType.INSERT.ToString());
            messengerService.Unsubscribe<AfsprakenProvider, Afspraak>(this, MessageType.UPDATE.ToString());
        }

        /// <summary>
        /// Cache results appear at once and the external fetch follows after the one-second timer.
        /// The returned task ends once the timer is scheduled, not when the external data arrives.
        /// </summary>
        public async Task RefreshDataForDateAsync(DateTime date)
        {
            SelectedDate = date;
            GetDataInternalAsync();

            await FireTimedExternalData(SelectedDate);
        }

        public Command DezeWeek
        {
            get
            {
                return new Command(async () =>
                {
                    await RefreshDataForDateAsync(DateTime.Now);
                });
            }
        }

        public string DisplayDate
        {
            get
            {
                var huidigeWeek = DateTimeHelper.GetWeekOfYear(SelectedDate);
                var andereWeek = DateTimeHelper.GetWeekOfYear(DateTime.Now);
                // Only week numbers are compared. For any other week the text spans the
                // StartOfWeek(Monday) date to the EndOfWeek(Sunday) date, as day and short month
                // in the default thread culture.
                if (huidigeWeek != andereWeek)
                {
                    return $"{SelectedDate.StartOfWeek(DayOfWeek.Monday).Date.ToString("dd MMM", CultureInfo.DefaultThreadCurrentCulture)} t/m {SelectedDate.EndOfWeek(DayOfWeek.Sunday).Date.ToString("dd MMM", CultureInfo.DefaultThreadCurrentCulture)}";
                }
                else
                    return "Deze week";
            }
        }

        public void HandleCollection(List<Afspraak> afspraken, long callerId)
        {
            // callerId carries the Ticks of the date the data was requested for. If the user has
            // since moved to another date, the list is ignored, so a late external reply cannot
            // overwrite the newer week.
            if (SelectedDate.Ticks == callerId)
            {
                GroupedCollection.Clear();
                Collection.Clear();

                // Keeps only items that have attachments or a non-empty Inhoud and whose Type is
                // Maatregel, RooosterMaatregel or RoosterToets, earliest LocalBegin first.
                var list = afspraken
                .ToList()
                .Where(x
                    => (x.HeeftBijlagen || !string.IsNullOrEmpty(x.Inhoud))
                    && (x.Type == AfspraakType.Maatregel
                    || x.Type == AfspraakType.RooosterMaatregel
                    || x.Type == AfspraakType.RoosterToets))
                .OrderBy(o => o.LocalBegin)
                .ToList();

                // Group
                SetupGroupedList(list);

                // NoData follows the filtered list, so a week whose appointments all fail the
                // filter counts as empty.
                NoData = list.Count == 0;
                IsRefreshing = false;
                GroupedCollection.Refresh();
            }
        }
        public override async Task RefreshDataAsync()
        {
            await RefreshDataForDateAsync(SelectedDate);
        }

        public async override Task GetDataExternalAsync()
        {
            var apiResult = await TryApiCall(() => GetDataForPeriodeExternAsync(SelectedDate), false);
            await HandleApiErrorResult(apiResult);
        }

        void GetDataInternalAsync()
        {
            var period = DateTimeHelper.GetPeriod(SelectedDate, Magister.Api.Helper.TijdEenheid.Week);
            var periodUTC = new PeriodUTC(period.Begin, period.End);
            var list = afsprakenProvider.GetAfsprakenEnMaatregelenEnExamensFromCache(periodUTC);
            // Cache data is tagged with the current SelectedDate, so it always passes the check in
            // HandleCollection.
            HandleCollection(list, SelectedDate.Ticks);
            RaisePropertyChanged(nameof(LastSynchronizedDisplay));
        }

        async Task GetDataForPeriodeExternAsync(DateTime date)
        {
            var list = await afsprakenProvider.GetAfsprakenByPeriodExternAsync(DateTimeHelper.GetPeriod(date, TijdEenheid.Week), UserContextService.HuidigKindPersoonId);
            // date.Ticks is passed rather than SelectedDate, so HandleCollection can tell whether
            // this reply still belongs to the selected week. The update is marshalled to the main
            // thread because it changes bound collections.
            Device.BeginInvokeOnMainThread(() => HandleCollection(list, date.Ticks));
        }

        async Task FireTimedExternalData(DateTime date)
        {
            DateQueue.Add(date);
            // One-shot timer: the callback returns false, so it fires once after a second.
            // Example: tapping next week three times within a second queues three dates and starts
            // three timers. The first to fire finds the last date equal to SelectedDate, clears
            // the queue and fetches once; the other two see an empty queue and do nothing.
            Device.StartTimer(TimeSpan.FromMilliseconds(1000), () =>
            {
                Task.Factory.StartNew(async () =>
                {
                    if (DateQueue.LastOrDefault() == SelectedDate)
                    {
                        DateQueue.Clear();
                        if (ShouldRefresh())
                            await GetDataExternalAsync();
                    }
                });
                return false;
            });
        }

        protected override bool ShouldRefresh()
        {
            // Offline never refreshes and records nothing.
            if (!IsConnected)
                return false;
            var weekOfYear = DateTimeHelper.GetWeekOfYear(SelectedDate);
            // The first request for a week is allowed and stamps the current time.
            if (!refreshedWeekDateTime.ContainsKey(weekOfYear))
            {
                refreshedWeekDateTime.Add(weekOfYear, System.DateTime.Now);
                return true;
            }
            else
            {
                // Later requests pass only after refreshTimeout minutes, and a pass moves the
                // stamp forward. Example with 5: stamped at 10:00, a call at 10:03 gives false,
                // and a call at 10:05 gives true and restamps at 10:05.
                var shouldRefresh = refreshedWeekDateTime[weekOfYear].AddMinutes(this.refreshTimeout) <= System.DateTime.Now;
                if (shouldRefresh)
                {
                    refreshedWeekDateTime[weekOfYear] = System.DateTime.Now;
                }

                return shouldRefresh;
            }
        }

        void SetupGroupedList(List<Afspraak> list)
        {
            if (list == null)
                throw new ArgumentNullException(nameof(list));

            // Sort
            foreach (var cijfer in list.OrderBy(a => a.LocalBegin).ToList())
            {
                // Groups are keyed by day of month only. Because the list is sorted, groups are
                // created in chronological order and each group keeps its items in start order.
                var huiswerkGroup = GroupedCollection.FirstOrDefault(g => g.CompareDay == cijfer.LocalBegin.Day);
                if (huiswerkGroup == null)
                {
                    huiswerkGroup = new HuiswerkGroupObservableCollection(cijfer.LocalBegin.Day);
                    huiswerkGroup.Add(cijfer);
                    GroupedCollection.Add(huiswerkGroup);
                }
                else
                {
                    huiswerkGroup.Add(cijfer);
                }
            }
        }

        void OnMessageUpdate(AfsprakenProvider sender, Afspraak args)
        {
            // Finds the day group, then the item with the same AfspraakId. If either is missing,
            // the message is ignored.
            var groupCollection = GroupedCollection.FirstOrDefault(item => item.CompareDay == args.LocalBegin.Day);
            if (groupCollection != null)
            {
                var afspraakElement = groupCollection.FirstOrDefault(item => item.AfspraakId == args.AfspraakId);
                if (afspraakElement != null)
                {
                    var index = groupCollection.IndexOf(afspraakElement);
                    groupCollection[index] = args;
                }
            }
        }

        public async Task InitializeAsync(object parameter)
        {
            // Only the external fetch happens here; Initialize has already loaded the cache.
            if (ShouldRefresh())
                await GetDataExternalAsync();
        }

        public void Initialize(object parameter)
        {
            // A boxed DateTime matches DateTime?, so passing a date opens that week. Any other
            // parameter, null included, keeps the current SelectedDate.
            if (parameter is DateTime?)
            {
                var dt = (DateTime?)parameter;
                SelectedDate = dt.Value;
            }
            GetDataInternalAsync();
        }
    }
}
