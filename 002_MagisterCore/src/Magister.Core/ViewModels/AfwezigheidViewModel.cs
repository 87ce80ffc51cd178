/*
 * Shows one account's entries, merged and grouped by month, and keeps them in step with a
 * provider's cache. Initialize fills the list synchronously from the cache. InitializeAsync then
 * synchronizes when online and the data is missing or more than a day old. The provider's started
 * and cache-updated messages toggle IsBusy, and the second one rebuilds the list from the cache
 * again. Pull-to-refresh and the ZiekMelden navigation are enabled only when the device is
 * connected, and connectivity events re-evaluate both. CleanUp must run to detach the event and
 * message handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using DynamicData.Binding;
using Magister.Api.Helper;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Core.Mapper;
using Magister.Api.Providers;
using Magister.Api.Enum;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Helper;
using Magister.Core.Interfaces;
using Magister.Core.ObservableCollection;
using Magister.Core.Resource;
using Magister.Core.ViewModels.Base;
using Prism.Commands;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Xamarin.Forms;
using Magister.Core.Enums;
using System.Windows.Input;

namespace Magister.Core.ViewModels
{
    public class AfwezigheidViewModel : BaseViewModel
	{
		private readonly IAbsentieProvider absentieProvider;
	    private readonly IUserContextService userContextService;

	    private readonly IMessengerService messengerService;
		/// <summary>
		/// This list holds the merged entries, newest first. It is the source for the month groups,
		/// and InitializeAsync uses it to tell whether any data is loaded.
		/// </summary>
		private readonly List<AfwezigheidDetailViewModel> afwezigheidFlatCollection;

        private DateTime lastSynchronized;

		private bool noData;
		private MagisterObservableCollection<AfwezigheidGroupObservableCollection> _groupedCollection;
        private bool _isPulledToRefresh;
	    private bool _magZiekMelden;

        private Command pullToRefreshCommand;
        private Command navigateToZiekMelden;

        

        public DateTime LastSynchronized
		{
			get { return lastSynchronized; }
			set
			{
				if (DateTime.Equals(lastSynchronized, value))
					return;

				// SetProperty and the explicit raise both notify LastSynchronizedDisplay, because
				// that text is derived from this value.
				SetProperty(ref lastSynchronized, value);
				RaisePropertyChanged(() => LastSynchronizedDisplay);
				OnPropertyChanged(nameof(LastSynchronizedDisplay));
			}
		}

		public string LastSynchronizedDisplay
		{
			get { return CalendarHelper.FormatLastSynchronized(LastSynchronized); }
		}

		public bool NoData
		{
			get { return noData; }
			set
			{
				if (noData == value)
					return;

				SetProperty(ref noData, value);
			}
		}

		public MagisterObservableCollection<AfwezigheidGroupObservableCollection> GroupedCollection
		{
			get { return _groupedCollection; }
			set
			{
				if (Equals(GroupedCollection, value))
					return;

				_groupedCollection = value;
				OnPropertyChanged(nameof(GroupedCollection));
			}
		}

	    public bool IsPulledToRefresh
	    {
	        get { return _isPulledToRefresh; }
	        set
	        {
	            if (_isPulledToRefresh == value)
	                return;

            _isPulledToRefresh = value;
            OnPropertyChanged(nameof(IsPulledToRefresh));
	        }
	    }

	    /// <summary>
	    /// The ZiekMelden action needs both the permission from the last result and a live
	    /// connection. The command and the info banner both depend on it.
	    /// </summary>
	    public bool KanZiekMelden => MagZiekMelden && IsConnected;

	    public bool MagZiekMelden
	    {
	        get => _magZiekMelden;
	        private set
	        {
	            if (_magZiekMelden == value)
	                return;
	            _magZiekMelden = value;

	            OnPropertyChanged(nameof(KanZiekMelden));
	            OnPropertyChanged(nameof(NavigateToZiekMelden));
                OnPropertyChanged(nameof(ShowInfoMelding));
                OnPropertyChanged(nameof(MagZiekMelden));
	        }
	    }
	    public Command PullToRefreshCommand => pullToRefreshCommand;
        /// <summary>
        /// The command is created lazily on first read. Its CanExecute is KanZiekMelden, so it
        /// becomes available once the data permits it and the device is online.
        /// </summary>
        public Command NavigateToZiekMelden => navigateToZiekMelden ?? (navigateToZiekMelden = new Command(async () =>
        {
             await NavigationService.NavigateToPageModalAsync(Pages.ZiekMelden);
        }, () => KanZiekMelden));
	    public string InfoMelding => ViewModelResourceStrings.MESSAGE_ZIEKMELDEN_AVAILABLE;

	    /// <summary>
	    /// Once HideInfoMeldingCommand stores ZiekMeldenGezien in Settings, the banner stays hidden
	    /// even when KanZiekMelden is true.
	    /// </summary>
	    public bool ShowInfoMelding => !Settings.ZiekMeldenGezien && KanZiekMelden;

        private ICommand hideInfoMeldingCommand;

	    public ICommand HideInfoMeldingCommand => hideInfoMeldingCommand ?? (hideInfoMeldingCommand = new Command(() =>
	    {
	        Settings.ZiekMeldenGezien = true;
	        RaisePropertyChanged(() => ShowInfoMelding);
	    }));

        public AfwezigheidViewModel(IAbsentieProvider absentieProvider, IUserContextService userContextService, IMessengerService messengerService)
		{
			PageTitle = "Afwezigheid";
		    this.absentieProvider = absentieProvider ?? throw new ArgumentNullException(nameof(absentieProvider));
		    this.userContextService = userContextService ?? throw new ArgumentNullException(nameof(userContextService));
		    this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));
            afwezigheidFlatCollection = new List<AfwezigheidDetailViewModel>();
			GroupedCollection = new MagisterObservableCollection<AfwezigheidGroupObservableCollection>();
			// The field is set directly, without a notification, so the view starts in the no-data
			// state before any cache is read.
			noData = true;

			Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

			messengerService.Subscribe<AbsentieProvider>(this, AbsentieProvider.MESSAGE_STARTED_SYNCHRONIZING, HandleStartingSynchronize);
			messengerService.Subscribe<AbsentieProvider>(this, AbsentieProvider.MESSAGE_CACHE_UPDATED, HandleEndSynchronizingMessage);

            // The finally block clears the refresh and busy flags even when Synchronize throws.
            // When the device is offline it clears them without fetching anything, so the spinner
            // always stops.
            pullToRefreshCommand = new Command(async () =>
            {
                try
                {
                    if (IsConnected)
                        await Synchronize();
                }
                finally
                {
                    IsPulledToRefresh = false;
                    IsBusy = false;
                    PullToRefreshCommand?.ChangeCanExecute();
				}
            },CanPullToRefresh);
		}

	    public override void Initialize(object parameter)
	    {
		    base.Initialize(parameter);
		    
		    // Reading the cache synchronously lets the page show stored data before any network
		    // call.
		    var afwezighedenCache = absentieProvider.GetCached(userContextService.AccountId);
		    UpdateUIProperties(afwezighedenCache);
        }

	    public override async Task InitializeAsync(object parameter)
		{
            // When cached items exist, the method waits two seconds before deciding whether to
            // synchronize.
            if (afwezigheidFlatCollection.Any())
			{
				await Task.Delay(2000);
			}

			if (IsConnected)
			{
				// A sync starts when LastSynchronized plus one day is earlier than now, or when
				// nothing is loaded. For example, data 25 hours old triggers a sync, while data 10
				// hours old does not unless the list is empty.
				if (HasPassed1Day(LastSynchronized) || !afwezigheidFlatCollection.Any())
				{
					await Synchronize();
				}
			}
		}

	    public override void CleanUp()
		{
			Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;

			messengerService.Unsubscribe<AbsentieProvider>(this, AbsentieProvider.MESSAGE_STARTED_SYNCHRONIZING);
			messengerService.Unsubscribe<AbsentieProvider>(this, AbsentieProvider.MESSAGE_CACHE_UPDATED);

            // Leaving the page also calls the provider's ZetAbsentiesOpGelezen.
            absentieProvider.ZetAbsentiesOpGelezen();
			base.CleanUp();
		}

		internal List<AfwezigheidDetailViewModel> CreateCombinedDetailViewModels(List<AfwezigheidDetailViewModel> input)
		{
			// Sorts by Start descending and groups on the exact Start value. Inside each group,
			// entries are merged per Lesuur. For example, three entries with the same Start, two
			// at hour 3 and one at hour 4, yield two results: the mapped merge of the first two,
			// and the single hour-4 entry.
			return
				input.OrderByDescending(dt => dt.Start)
					.GroupBy(grp => grp.Start)
					.SelectMany(CombineerOpLesuur)
					.ToList();
		}

		private List<AfwezigheidDetailViewModel> CombineerOpLesuur(IGrouping<DateTime, AfwezigheidDetailViewModel> groupedByDateTime)
		{
			// OrderBy places a null Lesuur before numbered hours, and all null-hour entries form
			// one group.
			return
				groupedByDateTime
					.OrderBy(verw => verw.Lesuur)
					.GroupBy(g => g.Lesuur)
					.Select(CombineerLesuren)
					.ToList();
		}

		private AfwezigheidDetailViewModel CombineerLesuren(IGrouping<int?, AfwezigheidDetailViewModel> day)
		{
			// Aggregate folds the entries pairwise through AfwezigheidTypeMapper.Map. A group of
			// one returns its element without calling Map.
			return day.Aggregate(AfwezigheidTypeMapper.Map);
		}

		private bool CanPullToRefresh()
		{
			return IsConnected && !IsPulledToRefresh && !IsBusy;
		}

		private void UpdateUIProperties(Absenties result)
		{
		    // The permission needs a non-blank AbsentieMeldenHref and the Student role. A null
		    // result therefore gives false.
		    MagZiekMelden = !string.IsNullOrWhiteSpace(result?.AbsentieMeldenHref) && userContextService.Rol == Role.Student;
		    RaisePropertyChanged(() => KanZiekMelden);
		  

            // With no result, the method sets NoData and empties the flat list, then returns
            // before LastSynchronized or the grouped collection is touched.
            if (result == null)
			{
				NoData = true;
				afwezigheidFlatCollection.Clear();
				return;
			}

			NoData = !result.Items.Any();
			LastSynchronized = result.LastSynchronized;

			var detailVms = result.Items
				.OrderByDescending(c => c.Start)
				.Select(c => c.ToViewModel());

		    afwezigheidFlatCollection.Clear();
		    afwezigheidFlatCollection.AddRange(CreateCombinedDetailViewModels(detailVms.ToList()));

			GroupedCollection.Clear();
			SetupGroupedList(GroupedCollection, afwezigheidFlatCollection);
		}

		private async Task Synchronize()
		{
			// Synchronize does not change the lists itself. The view refreshes in
			// HandleEndSynchronizingMessage when the cache-updated message arrives. Errors go
			// through HandleProviderCallExceptions.
			var period = new Magister.Api.EventArgs.PeriodUTC(DateTimeHelper.GetPeriodeJaar(DateTime.Now));
			await absentieProvider
				.Synchronize(period, SaveCacheMethod.Replace, userContextService.HuidigKindPersoonId, userContextService.AccountId)
				.HandleProviderCallExceptions(
					DialogService,
					UserAccountsProvider,
					AuthenticateService,
					userContextService,
					null);
		}

		private bool HasPassed1Day(DateTime last)
		{
			return LastSynchronized.AddDays(1) < DateTime.Now;
		}

		private void HandleStartingSynchronize(IAbsentieProvider sender)
		{
			// Setting IsBusy makes CanPullToRefresh false, so another refresh cannot start during
			// a sync.
			IsBusy = true;
			RaisePropertyChanged(() => PullToRefreshCommand);
		}

		private void HandleEndSynchronizingMessage(IAbsentieProvider sender)
		{
			var result = absentieProvider.GetCached(userContextService.AccountId);
			// The result is read back from the cache instead of from a message payload, so the
			// view shows whatever the provider stored.
			UpdateUIProperties(result);

			IsBusy = false;
            // ChangeCanExecute makes the refresh command re-query CanPullToRefresh now that IsBusy
            // is false.
            PullToRefreshCommand?.ChangeCanExecute();
		}

        

		private void SetupGroupedList(MagisterObservableCollection<AfwezigheidGroupObservableCollection> allListItemGroups, List<AfwezigheidDetailViewModel> flatAfwezigheidList)
		{
			if (flatAfwezigheidList == null)
				return;

            // The list is walked in its newest-first order. Groups are therefore added in order of
            // first appearance, and items within a group stay newest first.
            foreach (var item in flatAfwezigheidList.ToList())
			{
				// A group is found by month number alone. The item's year only chooses the header
				// layout of a newly created group: the month name for the current year, and month
				// plus year for other years.
				var month = allListItemGroups.FirstOrDefault(g => g.CompareValue == item.LocalBegin.Month);
				if (month == null)
				{
					var headerDateLayout = item.LocalBegin.Year == DateTime.Now.Year ? "MMMMM": "MMMM yyyy"; 
					month = new AfwezigheidGroupObservableCollection(item.LocalBegin.Month, headerDateLayout);
					month.Add(item);

					allListItemGroups.Add(month);
				}
				else
				{
					month.Add(item);
				}
			}
		}

		private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
		{
			// A connectivity change can flip both pull-to-refresh and KanZiekMelden, so both are
			// re-evaluated here.
			PullToRefreshCommand?.ChangeCanExecute();
            RaisePropertyChanged(() => KanZiekMelden);
		}
	}
}
