/*
 * Runs a paged, cancellable person search driven by the typed text and shows the results as a
 * bindable list. Text changes become new search objects on a subject, and load-more requests put
 * the current search back on that same subject. One pipeline runs each page query, keeps only the
 * latest one through Switch, and appends new people to a source list. The list feeds SearchResults
 * and starts photo loading for added people. IsBusy is set true before each query and cleared when
 * its result arrives, and it gates both commands.
 */
using DravaRel.Models;
using DravaRel.Models.Entities.Personen;
using DravaRel.Models.Extensions;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Services;
using DravaRel.ViewModels.ViewModels;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Input;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using Xamarin.Forms;

namespace DravaRel.ViewModels
{
public class SearchViewModel : ViewModelBase
{
    #region Fields

    private const int PageSize = 20;
    private readonly Subject<SequentialSearch<Persoon, Leerling, Medewerker>> searchSubject = new Subject<SequentialSearch<Persoon, Leerling, Medewerker>>();
    private readonly SourceList<Persoon> personenSource = new SourceList<Persoon>();

    private SequentialSearch<Persoon, Leerling, Medewerker> currentSearch;
    private string searchText;
    private ReadOnlyObservableCollection<Persoon> searchResults;
    private bool isBusy;
    private bool isConnected;

    #endregion

    #region Constructor

    public SearchViewModel(IModel model, IServices services)
        : base(model, services)
    {
        this.SetupAndDisposeConnectivity(vm => vm.IsConnected);

        // Text shorter than two characters clears the list without querying. From two characters
        // on, each change starts a fresh search, so "a" clears and "ab" searches.
        this.SearchWith(vm => vm.SearchText)
            .DoWhen(searchText => searchText.Length < 2, _ => personenSource.Clear())
            .Where(searchText => searchText.Length > 1)
            .Select(searchText => new SequentialSearch<Persoon, Leerling, Medewerker>(searchText))
            .Subscribe(searchSubject)
            .DisposeWith(Subscriptions);

        // Completed searches are dropped. A new search always passes, even while a page is
        // loading, but a load-more continuation passes only when not busy, so the same page is not
        // requested twice.
        searchSubject
            .ObserveOn(RxApp.MainThreadScheduler)
            .Where(search => !search.IsComplete && (search.IsNewSearch || !IsBusy))
            .DoWhen(search => search.IsNewSearch, _ => personenSource.Clear())
            .DoOnMainThread(_ => IsBusy = true)
            .Select(search => search.PerformSearch
            (
                p => Model.Personen.GetLeerlingenAsync(p.Item1, PageSize, p.Item2),
                p => Model.Personen.GetMedewerkersAsync(p.Item1, PageSize, p.Item2)
            ))
            .Switch()
            .DoOnMainThread(async searchResult =>
            {
                // Stored so OnLoadMore can re-emit this search to fetch its next page.
                currentSearch = searchResult;

                if (searchResult.Exception == null)
                {
                    // The result holds every person found so far, so only those past the current
                    // count are appended. With 20 shown and 40 returned, items 21 to 40 are added.
                    personenSource.Edit(currentPersonen => currentPersonen.AddRange(searchResult.Skip(currentPersonen.Count)));
                }
                else
                {
                    await this.Services.DefaultOnErrorAsync()(searchResult.Exception);
                }

                IsBusy = false;
            })
            .Do(_ => Device.BeginInvokeOnMainThread(() => IsBusy = false))
            .Subscribe()
            .DisposeWith(Subscriptions);

        personenSource
            .Connect()
            .Bind(out var searchResults, 25)
            .OnItemsAdded(persons =>
            {
                // Photos are fetched for each added batch; errors are logged rather than breaking
                // the list pipeline.
                Model
                .Personen
                .ExtendPersonsWithFoto(persons.ToList(), false)
                .Subscribe(_ => { }, ErrorExtensions.LogOnError());
            })
            .Subscribe()
            .DisposeWith(Subscriptions);

        SearchResults = searchResults;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Disabled while busy. The IsBusy setter raises change notifications for both command
    /// properties so that bound views query them again.
    /// </summary>
    public ICommand PersoonSelectedCommand => Commands.GetLogCommand<Persoon>(NavigateToDetail, persoon => !IsBusy);

    public string SearchText
    {
        get => searchText;
        set
        {
            if (string.Equals(searchText, value, StringComparison.Ordinal)) return;
            searchText = value;
            // IsSearching and ShowSearchHelp derive from the text, so they are notified along with
            // it.
            OnPropertyChanged(nameof(IsSearching));
            OnPropertyChanged(nameof(ShowSearchHelp));
            OnPropertyChanged(nameof(SearchText));
        }
    }

    /// <summary>
    /// A null text gives false, because the lifted comparison with 1 is false.
    /// </summary>
    public bool IsSearching => SearchText?.Length > 1 && IsConnected;

    public bool ShowSearchHelp => IsConnected && !IsSearching;

    public ICommand LoadMoreCommand => Commands.GetLogCommand<bool>(atBottom => OnLoadMore(atBottom), atBottom => !IsBusy);

    public ReadOnlyObservableCollection<Persoon> SearchResults
    {
        get => searchResults;
        internal set
        {
            if (Equals(SearchResults, value)) return;
            searchResults = value;
            OnPropertyChanged(nameof(SearchResults));
        }
    }

    public bool IsBusy
    {
        get => isBusy;
        internal set
        {
            if (isBusy == value) return;
            isBusy = value;
            OnPropertyChanged(nameof(PersoonSelectedCommand));
            OnPropertyChanged(nameof(LoadMoreCommand));
            OnPropertyChanged(nameof(IsBusy));
        }
    }

    public bool IsConnected
    {
        get => isConnected;
        internal set
        {
            if (isConnected == value) return;
            isConnected = value;
            OnPropertyChanged(nameof(IsSearching));
            OnPropertyChanged(nameof(ShowSearchHelp));
            OnPropertyChanged(nameof(IsConnected));
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Takes nothing from the parameters and completes at once with a single value.
    /// </summary>
    public override IObservable<Unit> Initialize(INavigationParameters parameters)
    {
        return Observable.Return(Unit.Default);
    }

    private async Task NavigateToDetail(Persoon persoon)
    {
        await this.Services.UI.NavigationService.NavigateAsync(
            SimpleViewModelBase.GetViewName<PersoonDetailsDashboardViewModel>(),
            new NavigationParameters { { "deelnemer", persoon } }
        );
    }
    /// <summary>
    /// A request not at the bottom does nothing. Otherwise the last result is re-emitted and goes
    /// through the same filter, which skips it if it is complete or a page is already loading.
    /// </summary>
    private Task OnLoadMore(bool atBottom)
    {
        if (atBottom)
        {
            searchSubject.OnNext(currentSearch);
        }

        return Task.CompletedTask;
    }


    #endregion
}
}
