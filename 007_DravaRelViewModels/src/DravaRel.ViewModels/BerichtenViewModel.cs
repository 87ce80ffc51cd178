/*
 * Shows the messages of one folder (a Map) as a list sorted newest first, and loads more of them
 * on demand. Initialize takes the Map from the navigation parameters and builds a DynamicData
 * pipeline. The pipeline follows the matching entry in Model.Berichten.Mappen and binds its
 * messages into Berichten. Initialize then pushes a load request into infiniteLoadSubject, and
 * OnLoadMore pushes further requests. The constructor's subscription on that subject refreshes the
 * folders and extends the Map with messages, setting the busy flags around the work. The busy and
 * connectivity setters re-raise the command properties so that bindings re-check canExecute.
 */
using DynamicData;
using DynamicData.Binding;
using DravaRel.Models;
using DravaRel.Models.Entities.Accounts;
using DravaRel.Models.Entities.Berichten;
using DravaRel.Models.Extensions;
using DravaRel.Models.Providers;
using DravaRel.Utils;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Services;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace DravaRel.ViewModels
{
    public class BerichtenViewModel : ViewModelBase
    {
        /// <summary>
        /// Carries load requests from Initialize and OnLoadMore into the single pipeline built in
        /// the constructor. A request that arrives while IsBusy is true or Map is null is dropped,
        /// not queued.
        /// </summary>
        private readonly Subject<BerichtenUpdate> infiniteLoadSubject;

        /* Bindings */
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isBusy;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isBusyRefreshing;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isConnected;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool snackbarIsVisible;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isDoneInitializing;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ReadOnlyObservableCollection<Bericht> berichten;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Map berichtMap;
        public BerichtenViewModel(IModel model, IServices services) : base(model, services)
        {
            infiniteLoadSubject = new Subject<BerichtenUpdate>();
            IsActionButtonVisible = Model.Accounts.ActiveUserAccount.HasPrivilege(PrivilegeName.Bericht, AccessType.Insert);

            this.SetupAndDisposeConnectivity(vm => vm.IsConnected);

            infiniteLoadSubject.Where(_ => !IsBusy && Map != null)
                .SelectMany(update =>
                {
                    // Exactly one flag is raised per request. For example, Refresh gives
                    // IsBusyRefreshing true and IsBusy false, while Default gives IsBusyRefreshing
                    // false and IsBusy true. During a Refresh, IsBusy stays false, so the filter
                    // above lets another request through; LoadMoreCommand blocks this by also
                    // checking IsBusyRefreshing.
                    IsBusyRefreshing = update == BerichtenUpdate.Refresh;
                    IsBusy = !IsBusyRefreshing;
                    // Observable.If with no else branch yields an empty sequence, so a Default
                    // request skips the folder refresh and only extends the Map.
                    var refresh = Observable.If(() => update == BerichtenUpdate.Refresh || update == BerichtenUpdate.Update,
                            Model.Berichten.UpdateMappen(forceRefresh: true));

                    // Each item produced marks initialization done. When the extension ends, every
                    // shown message re-raises VerzondenOp so that bindings re-read its date.
                    var getNext = Model.Berichten.ExtendMapWithBerichten(Map, update)
                        .DoOnMainThread(_ => IsDoneInitializing = true)
                        .FinallyOnMainThread(() =>
                        {
                            Berichten?.ForEach(b =>
                            {
                                b.RaisePropertyChanged(() => b.VerzondenOp);
                            });
                        });

                    // The refresh and the extension run concurrently. The busy flags are cleared
                    // only once both have ended, whether normally or with an error. Error handling
                    // is attached to each request's inner sequence before SelectMany merges it.
                    var merged = Observable.Merge(refresh, getNext)
                        .FinallyOnMainThread(() =>
                        {
                            // IsDoneInitializing is set here as well, so it becomes true even when
                            // getNext produced nothing or failed.
                            IsDoneInitializing = true;
                            IsBusy = false;
                            IsBusyRefreshing = false;
                        })
                        .CatchDefaultOnError(Services);

                    return merged;
                })
                .Subscribe()
                .DisposeWith(Subscriptions);
        }

        /* Bindings */

        public bool IsBusy
        {
            get => isBusy;
            private set
            {
                if (isBusy == value)
                    return;

                // Each command getter calls GetLogCommand anew. Raising a change for the command
                // properties makes bindings fetch them again, so their canExecute is evaluated
                // against the new flag.
                isBusy = value;

                /* Update commands that could return false as a result */
                OnPropertyChanged(nameof(ActionButtonCommand));
                OnPropertyChanged(nameof(BerichtSelectedCommand));
                OnPropertyChanged(nameof(LoadMoreCommand));
                OnPropertyChanged(nameof(RemoveBerichtCommand));
                OnPropertyChanged(nameof(IsBusy));
            }
        }
        public bool IsBusyRefreshing
        {
            get => isBusyRefreshing;
            private set
            {
                if (isBusyRefreshing == value)
                    return;

                // Only LoadMoreCommand and RemoveBerichtCommand read this flag in their
                // canExecute.
                isBusyRefreshing = value;

                /* Update commands that could return false as a result */
                OnPropertyChanged(nameof(LoadMoreCommand));
                OnPropertyChanged(nameof(RemoveBerichtCommand));
                OnPropertyChanged(nameof(IsBusyRefreshing));
            }
        }
        public bool IsConnected
        {
            get => isConnected;
            internal set
            {
                if (isConnected == value)
                    return;

                isConnected = value;
                // RemoveBerichtCommand is the only command whose canExecute depends on
                // connectivity.
                OnPropertyChanged(nameof(RemoveBerichtCommand));
                OnPropertyChanged(nameof(IsConnected));
            }
        }
        public bool SnackbarIsVisible
        {
            get => snackbarIsVisible;
            internal set
            {
                if (snackbarIsVisible == value)
                    return;

                snackbarIsVisible = value;
                OnPropertyChanged(nameof(SnackbarIsVisible));
            }
        }
        public bool IsDoneInitializing
        {
            get => isDoneInitializing;
            internal set
            {
                if (isDoneInitializing == value)
                    return;

                isDoneInitializing = value;
                OnPropertyChanged(nameof(IsDoneInitializing));
            }
        }
        public ReadOnlyObservableCollection<Bericht> Berichten
        {
            get => berichten;
            internal set
            {
                if (Equals(Berichten, value))
                    return;

                berichten = value;
                OnPropertyChanged(nameof(Berichten));
            }
        }
        public Map Map
        {
            get => berichtMap;
            internal set
            {
                if (Equals(berichtMap, value))
                    return;

                berichtMap = value;
                OnPropertyChanged(nameof(Map));
            }
        }

        public ICommand ActionButtonCommand
        {
            get => Commands.GetLogCommand(
                execute: async () =>
                {
                    await Services.UI.NavigationService.NavigateAsync(GetViewName<NewBerichtViewModel>(), useModalNavigation: true);
                },
                canExecute: () => !IsBusy,
                callerName: nameof(ActionButtonCommand));
        }
        public ICommand BerichtSelectedCommand
        {
            get => Commands.GetLogCommand(
                execute: async (Bericht bericht) =>
                {
                    await NavigateToDetail(bericht);
                },
                canExecute: (Bericht bericht) => !IsBusy,
                callerName: nameof(BerichtSelectedCommand));
        }
        public ICommand LoadMoreCommand
        {
            // The view passes whether the list is scrolled to the bottom; OnLoadMore issues a
            // request only when this is true.
            get => Commands.GetLogCommand(
                execute: (bool atBottom) => OnLoadMore(atBottom),
                canExecute: (bool atBottom) => !IsBusy && !IsBusyRefreshing,
                callerName: nameof(LoadMoreCommand));
        }
        public ICommand RemoveBerichtCommand
        {
            // Removal needs no load or refresh in progress and a live connection.
            get => Commands.GetLogCommand(
                execute: (Bericht bericht) => OnRemoveBericht(bericht),
                canExecute: (Bericht _) => !(IsBusy || IsBusyRefreshing) && IsConnected,
                callerName: nameof(RemoveBerichtCommand));
        }

        public override IObservable<Unit> Initialize(Prism.Navigation.INavigationParameters parameters)
        {
            // A missing key leaves refresh false and berichtsMap null.
            parameters.TryGetValue("refresh", out bool refresh);
            parameters.TryGetValue("BerichtMap", out Map berichtsMap);

            // A Map that is already set wins over the parameter. For example, a first call with
            // map A sets Map to A, and a later call with map B keeps A. The method throws only
            // when both are null.
            Map = Map ?? berichtsMap ?? throw new ArgumentNullException("BerichtenViewModel needs to be initialized with a Map");

            // The guard builds the pipeline once, so repeated Initialize calls do not stack
            // subscriptions.
            if (Berichten == null)
            {
                // The pipeline keeps only the folder equal to Map and ignores the case where it is
                // absent. DistinctUntilChanged avoids rebinding when the same folder is reported
                // again. Switch drops the previous folder's message stream when the folder entry
                // is replaced. Messages are sorted by VerzondenOp, descending. Change sets above
                // 100 items for the sort, or 25 for the bind, are applied as a reset instead of
                // item by item.
                Model.Berichten.Mappen
                    .ToObservableChangeSet(x => x.GetHashCode())
                    .Filter(m => Map == m, suppressEmptyChangeSets: true)
                    .ToCollection()
                    .Select(mappen => mappen.FirstOrDefault())
                    .Where(m => m != null)
                    .DistinctUntilChanged()
                    .Select(m => m.Berichten.ToObservableChangeSet(x => x.GetHashCode()))
                    .Switch()
                    .Sort(SortExpressionComparer<Bericht>.Descending(b => b.VerzondenOp), SortOptimisations.None, 100)
                    .Bind(out var berichten, 25)
                    .Subscribe()
                    .DisposeWith(Subscriptions);

                // Bind assigns its out collection while the chain is built, so it can be published
                // right away.
                Berichten = berichten;
            }

            // The mere presence of "preventRefresh" suppresses loading; its value is not read.
            if (!parameters.ContainsKey("preventRefresh"))
            {
                // Both Refresh and Update also trigger UpdateMappen with forceRefresh.
                infiniteLoadSubject.OnNext(refresh ? BerichtenUpdate.Refresh : BerichtenUpdate.Update);
            }

            // Completes at once; loading carries on in the background through the subject.
            return Observable.Return(Unit.Default);
        }

        public override void OnNavigatedTo(Prism.Navigation.INavigationParameters parameters)
        {
            parameters.TryGetValue("bericht", out Bericht bericht);
            
            if (bericht != null)
            {
                // StartAsync begins navigating immediately and is not awaited, so
                // base.OnNavigatedTo runs while the detail page opens.
                Observable.StartAsync(() => NavigateToDetail(bericht));
            }

            base.OnNavigatedTo(parameters);
        }

        private Task OnRemoveBericht(Bericht bericht)
        {
            // The removal is fire-and-forget; the returned task completes before the removal does.
            Model.Berichten.RemoveBericht(bericht)
                .SubscribeDefaultOnError(Services);

            return Task.CompletedTask;
        }
        private Task OnLoadMore(bool atBottom)
        {
            if (atBottom)
            {
                // Default requests only extend the Map and do not refresh the folders.
                infiniteLoadSubject.OnNext(BerichtenUpdate.Default);
            }

            return Task.CompletedTask;
        }
        private async Task NavigateToDetail(Bericht bericht)
        {
            // Disables ActionButton, BerichtSelected, LoadMore and RemoveBericht while the detail
            // page opens.
            IsBusy = true;

            await Services.UI.NavigationService.NavigateAsync(GetViewName<BerichtDetailViewModel>(),
                new Prism.Navigation.NavigationParameters { { "bericht", bericht } });

            IsBusy = false;
        }
    }
}
