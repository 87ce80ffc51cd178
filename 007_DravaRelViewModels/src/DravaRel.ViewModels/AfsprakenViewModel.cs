/*
 * Drives an agenda list of appointments grouped by day that grows in one-week steps as the user
 * scrolls to either edge. The begin/end fields hold the loaded date window. afsprakenLoader asks
 * the model to update a range and only then widens that window, and its IsExecuting stream drives
 * IsBusy, which re-announces the command properties so their can-execute is re-read. The view
 * supplies two delegates: InvokeScrollAction, through which this class scrolls the list, and
 * GetCurrentVisibleDateTime, read when suggesting a time for a new appointment. Initialize loads
 * only when a "refresh" parameter is present. After that first load it scrolls to today and clears
 * InitialLoad, which enables LoadMoreCommand.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Input;
using DravaRel.Models;
using DravaRel.Models.Entities.Accounts;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Extensions;
using DravaRel.Utils;
using DravaRel.Utils.Services;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Services;
using ReactiveUI;
using Xamarin.Forms;
using ErrorExtensions = DravaRel.ViewModels.Extensions.ErrorExtensions;

#nullable disable
namespace DravaRel.ViewModels
{
  public class AfsprakenViewModel : 
    ViewModelBase,
    Interfaces.IHasGroupScrollCallback<AfsprakenGroep, Afspraak>
  {
    private const int DaysPerWeek = 7;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool initialLoad = true;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isBusy;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isLoadingMoreFromTop;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isLoadingMoreFromBottom;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Action<(AfsprakenGroep, Afspraak, bool)> invokeScrollAction;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Func<DateTime?> getCurrentVisibleDateTime;
    private readonly ReactiveCommand<(DateTime, DateTime, bool, bool?), Unit> afsprakenLoader;
    private DateTime begin;
    private DateTime end;

    public AfsprakenViewModel(IModel model, IServices services)
      : base(model, services)
    {
      this.IsActionButtonVisible = true;
      // With M the Monday of the current week, begin becomes M−7 (the previous Monday) and end
      // M+13 (the Sunday of next week, at midnight), a three-week window.
      DateTime date = AppDateTime.Now.Date.StartOfWeek(DayOfWeek.Monday);
      this.begin = date.AddDays(-7.0);
      this.end = date.AddDays(13.0);
      // The tuple holds start, end, and a flag that is passed to UpdateAfsprakenAsync as its third
      // argument.
      this.afsprakenLoader = ReactiveCommand.CreateFromObservable<(DateTime, DateTime, bool, bool?), Unit>(range => Observable.Concat<Unit>(
        this.Model.Afspraken.UpdateAfsprakenAsync(range.Item1, range.Item2, range.Item3),
        Observable.Defer<Unit>(() =>
        {
          // Keeps the earlier begin and the later end, so the window only ever grows.
          this.begin = this.begin < range.Item1 ? this.begin : range.Item1;
          this.end = this.end < range.Item2 ? range.Item2 : this.end;
          return Observable.Return<Unit>(Unit.Default);
        })));
      this.afsprakenLoader.IsExecuting.Subscribe<bool>(isBusy => this.IsBusy = isBusy).DisposeWith<IDisposable>(this.Subscriptions);
      // Observing ThrownExceptions keeps ReactiveUI from routing command errors to its default
      // handler; callers still see the error on the Execute observable.
      this.afsprakenLoader.ThrownExceptions.Subscribe<Exception>().DisposeWith<IDisposable>(this.Subscriptions);
    }

    public ICommand VandaagClickedCommand => Commands.GetLogCommand(() => this.OnVandaagClicked());

    public ICommand ProfileCommand => Commands.GetLogCommand(async () => await this.OnProfileTapped());

    /// <summary>
    /// Cancelled appointments cannot be opened, and no selection is accepted while a load or
    /// navigation is running.
    /// </summary>
    public ICommand AfspraakSelectedCommand => Commands.GetLogCommand<Afspraak>(async afspraak => await this.NavigateToDetail(afspraak), afspraak => !this.IsBusy && afspraak.WijzigingType != WijzigingType.Geannuleerd);

    public ICommand ActionButtonCommand => Commands.GetLogCommand(async () => await this.NavigateNewAfspraak(), () => !this.IsBusy);

    /// <summary>
    /// Raises changes for every command whose can-execute reads IsBusy, because each getter builds
    /// a fresh command.
    /// </summary>
    public bool IsBusy { get => this.isBusy; internal set { if (this.isBusy == value) return; this.isBusy = value; this.OnPropertyChanged("AfspraakSelectedCommand"); this.OnPropertyChanged("ActionButtonCommand"); this.OnPropertyChanged("LoadMoreCommand"); this.OnPropertyChanged(nameof (IsBusy)); } }

    public bool InitialLoad { get => this.initialLoad; internal set { if (this.initialLoad == value) return; this.initialLoad = value; this.OnPropertyChanged("LoadMoreCommand"); this.OnPropertyChanged(nameof (InitialLoad)); } }

    public bool IsLoadingMoreFromTop { get => this.isLoadingMoreFromTop; internal set { if (this.isLoadingMoreFromTop == value) return; this.isLoadingMoreFromTop = value; this.OnPropertyChanged(nameof (IsLoadingMoreFromTop)); } }

    public bool IsLoadingMoreFromBottom { get => this.isLoadingMoreFromBottom; internal set { if (this.isLoadingMoreFromBottom == value) return; this.isLoadingMoreFromBottom = value; this.OnPropertyChanged(nameof (IsLoadingMoreFromBottom)); } }

    public ICommand LoadMoreCommand => Commands.GetLogCommand<bool>(atBottom => this.OnLoadMore(atBottom), atBottom => !this.IsBusy && !this.InitialLoad);

    public UserAccount User => this.Model.Accounts.ActiveUserAccount;

    public ReadOnlyObservableCollection<AfsprakenGroep> AfsprakenGroepen => this.Model.Afspraken.AfsprakenGroepen;

    /// <summary>
    /// The Vandaag command depends on this delegate for scrolling, so its binding is refreshed when
    /// the view assigns it.
    /// </summary>
    public Action<(AfsprakenGroep group, Afspraak afspraak, bool animated)> InvokeScrollAction { get => this.invokeScrollAction; set { if (object.Equals(this.InvokeScrollAction, value)) return; this.invokeScrollAction = value; this.OnPropertyChanged("VandaagClickedCommand"); this.OnPropertyChanged(nameof (InvokeScrollAction)); } }

    public Func<DateTime?> GetCurrentVisibleDateTime { get => this.getCurrentVisibleDateTime; set { if (object.Equals(this.GetCurrentVisibleDateTime, value)) return; this.getCurrentVisibleDateTime = value; this.OnPropertyChanged(nameof (GetCurrentVisibleDateTime)); } }

    public override IObservable<Unit> Initialize(Prism.Navigation.INavigationParameters parameters)
    {
      if (parameters.TryGetValue<bool>("refresh", out bool pulledToRefresh))
        return this.afsprakenLoader.Execute((this.begin, this.end, pulledToRefresh, null)).FinallyOnMainThread<Unit>(() =>
        {
          // Jumps to today only on the first load or an explicit pull-to-refresh; other refreshes
          // keep the current scroll position.
          if (this.InitialLoad || pulledToRefresh)
            this.ScrollToDate(AppDateTime.Now);
          this.InitialLoad = false;
        });
      return Observable.Return<Unit>(Unit.Default);
    }

    /// <summary>
    /// On another day the suggestion is 08:00 that day. Today it is the next half hour: 14:10 gives
    /// 14:30, 14:45 gives 15:00, and 23:40 gives TimeSpan(24,0,0), capped by Min to 23:59 so it
    /// stays on the same day.
    /// </summary>
    internal static DateTime GetDateTimeSuggestionNewAppointment(
      DateTime date,
      DateTime now)
    {
      if (!(date.Date == now.Date))
        return date.Date.Add(new TimeSpan(8, 0, 0));
      TimeSpan timeSpan = now.Minute >= 30 ? new TimeSpan(now.Hour + 1, 0, 0).Min(new TimeSpan(23, 59, 0)) : new TimeSpan(now.Hour, 30, 0).Min(new TimeSpan(23, 59, 0));
      return now.Date.Add(timeSpan);
    }

    private Task OnVandaagClicked()
    {
      this.ScrollToDate(AppDateTime.Now, true);
      return Task.CompletedTask;
    }

    private async Task NavigateToDetail(Afspraak afspraak)
    {
      this.IsBusy = true;
      // Onbekend appointments are not opened, but IsBusy is still toggled.
      if (afspraak.Type != AfspraakType.Onbekend)
      {
        INavigationService navigationService = this.Services.UI.NavigationService;
        string viewName = SimpleViewModelBase.GetViewName<AfspraakDetailViewModel>();
        Prism.Navigation.NavigationParameters parameters = new Prism.Navigation.NavigationParameters();
        parameters.Add("afspraak", afspraak);
        await navigationService.NavigateAsync(viewName, parameters, null, true);
      }
      this.IsBusy = false;
    }

    private IObservable<Unit> OnLoadMore(bool atBottom)
    {
      this.IsLoadingMoreFromBottom = atBottom;
      this.IsLoadingMoreFromTop = !atBottom;
      (DateTime start, DateTime end) = this.ShiftRetreiveSpan(atBottom, TimeSpan.FromDays(7.0));
      // Remembered before new groups are prepended at the top, so the list can be scrolled back to
      // it and the user keeps their place; bottom loads need no correction.
      AfsprakenGroep prevTopmostGroep = atBottom ? null : this.AfsprakenGroepen.FirstOrDefault<AfsprakenGroep>();
      // The loader clears both loading flags when it finishes. Where lets only top loads through
      // to Do, which scrolls to the remembered group, and errors end in CatchDefaultOnError.
      return Observable.Do<Unit>(Observable.Where<Unit>(this.afsprakenLoader.Execute((start, end, false, atBottom)).FinallyOnMainThread<Unit>(() =>
      {
        this.IsLoadingMoreFromBottom = false;
        this.IsLoadingMoreFromTop = false;
      }), _ => !atBottom), _ => this.ScrollToGroup(prevTopmostGroep)).CatchDefaultOnError<Unit>(this.Services);
    }

    private (DateTime, DateTime) ShiftRetreiveSpan(bool atBottom, TimeSpan timeShift) => atBottom ? (this.end.AddDays(1.0), this.end.Add(timeShift)) : (this.begin.Add(-timeShift), this.begin.AddDays(-1.0));

    private void ScrollToDate(DateTime date, bool animated = false)
    {
      // Scrolling is never animated on Android, whatever the caller asks.
      if (Device.RuntimePlatform == "Android")
        animated = false;
      // The group is null if there are no groups or none for that day; ScrollToGroup still invokes
      // the scroll action with the null group.
      AfsprakenGroep group = this.AfsprakenGroepen?.FirstOrDefault<AfsprakenGroep>(g => g.Day.Date == date.Date);
      this.ScrollToGroup(group, animated);
    }

    private void ScrollToGroup(AfsprakenGroep group, bool animated = false, bool scrollToFirst = true)
    {
      // Targets the group's first appointment by default, or its last when scrollToFirst is false;
      // both are null for an empty or null group.
      Afspraak afspraak = scrollToFirst ? group?.FirstOrDefault<Afspraak>() : group?.LastOrDefault<Afspraak>();
      this.InvokeScrollAction?.Invoke((group, afspraak, animated));
    }

    private Task OnProfileTapped() => this.Services.UI.NavigationService.NavigateAsync(SimpleViewModelBase.GetViewName<ProfielViewModel>(), NavigationParams.Empty);

    private async Task NavigateNewAfspraak()
    {
      // Assumes the view has assigned GetCurrentVisibleDateTime; when it yields null, today is
      // used, so the suggestion becomes the next half hour.
      DateTime newAppointmentDate = this.GetCurrentVisibleDateTime() ?? AppDateTime.Now;
      DateTime suggestedDateTime = AfsprakenViewModel.GetDateTimeSuggestionNewAppointment(newAppointmentDate, AppDateTime.Now);
      Prism.Navigation.NavigationParameters parameters = new Prism.Navigation.NavigationParameters();
      parameters.Add("datumTijd", suggestedDateTime);
      await this.Services.UI.NavigationService.NavigateAsync(SimpleViewModelBase.GetViewName<NewAfspraakViewModel>(), parameters, true);
    }
  }
}
