using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DravaRel.Models;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Extensions;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;
using Xamarin.Forms;
using ErrorExtensions = DravaRel.ViewModels.Extensions.ErrorExtensions;

#nullable disable
namespace DravaRel.ViewModels
{
  public class AfspraakDetailViewModel : ViewModelBase
  {
    private Afspraak afspraak;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool hasOnderwijstijd;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool canDelete;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isBusy;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string title;

    public AfspraakDetailViewModel(
      IModel model,
      IServices services,
      LessonViewModel lessonViewModel,
      AppointmentViewModel appointmentViewModel)
      : base(model, services)
    {
      this.AddChildViewModel((IChildViewModel) lessonViewModel ?? throw new ArgumentNullException(nameof (lessonViewModel)));
      this.AddChildViewModel((IChildViewModel) appointmentViewModel ?? throw new ArgumentNullException(nameof (appointmentViewModel)));
    }

    public LessonViewModel LessonViewModel => this.GetChildViewModel<LessonViewModel>();

    public AppointmentViewModel AppointmentViewModel => this.GetChildViewModel<AppointmentViewModel>();

    public ICommand AfspraakDeleteCommand => Commands.GetLogCommand((Func<IObservable<Unit>>) (() => this.OnAfspraakDeleteClicked()), (Func<bool>) (() => this.CanDelete && !this.IsBusy));

    public bool HasOnderwijstijd { get => this.hasOnderwijstijd; private set { if (this.hasOnderwijstijd == value) return; this.hasOnderwijstijd = value; this.OnPropertyChanged(nameof (HasOnderwijstijd)); } }

    public bool CanDelete { get => this.canDelete; private set { if (this.canDelete == value) return; this.canDelete = value; this.OnPropertyChanged("AfspraakDeleteCommand"); this.OnPropertyChanged(nameof (CanDelete)); } }

    public bool IsBusy { get => this.isBusy; private set { if (this.isBusy == value) return; this.isBusy = value; this.OnPropertyChanged("AfspraakDeleteCommand"); this.OnPropertyChanged(nameof (IsBusy)); } }

    public string Title { get => this.title; private set { if (string.Equals(this.title, value, StringComparison.Ordinal)) return; this.title = value; this.OnPropertyChanged(nameof (Title)); } }

    public override IObservable<Unit> Initialize(Prism.Navigation.INavigationParameters parameters)
    {
      parameters.TryGetValue<bool>("refresh", out bool refresh);
      if (parameters.TryGetValue<Afspraak>("afspraak", out Afspraak selectedAfspraak))
      {
        this.afspraak = selectedAfspraak;
        this.HasOnderwijstijd = this.afspraak.HasOnderwijstijd;
        this.CanDelete = this.afspraak.Type == AfspraakType.NietOnderwijs && !this.HasOnderwijstijd && !this.afspraak.Deelnames.Any<Deelname>((Func<Deelname, bool>) (x => x.Type == DeelnameType.NietDoorgegaan)) && this.afspraak.IsPrive;
        this.Title = this.HasOnderwijstijd ? AppResources.LessonLabel : AppResources.AppointmentLabel;
        if (this.afspraak.Type != AfspraakType.Extern)
          return this.Model.Afspraken.ExtendAfspraakWithDetails(this.afspraak, refresh);
      }
      return Observable.Return<Unit>(Unit.Default);
    }

    private IObservable<Unit> OnAfspraakDeleteClicked()
    {
      this.IsBusy = true;
      return Observable.SelectMany<Unit, Prism.Navigation.INavigationResult>(Observable.SelectMany<bool, Unit>(Observable.Where<bool>(Observable.FromAsync<bool>((Func<Task<bool>>) (() => this.afspraak.HerhaalStatus == HerhaalStatus.GeenHerhaalafspraak ? this.DeleteAfspraakDialog() : this.DeleteHerhaalAfspraakDialog())), (Func<bool, bool>) (delete => delete)), (Func<bool, IObservable<Unit>>) (_ => this.Model.Afspraken.DeleteAfspraak(this.afspraak))), (Func<Unit, Task<Prism.Navigation.INavigationResult>>) (_ => this.Services.UI.NavigationService.GoBackAsync((Prism.Navigation.INavigationParameters) new Prism.Navigation.NavigationParameters()
      {
        {
          "showSnackbar",
          (object) new SnackbarData(AppResources.AppointmentDeleted, Icons.CheckCircle, new Color?(Colors.SuccessDefault), new TimeSpan?(), (Action<Action>) null)
        }
      }, new bool?(), true))).CatchDefaultOnError<Prism.Navigation.INavigationResult>(this.Services).FinallyOnMainThread<Unit>((Action) (() => this.IsBusy = false)).ToUnit<Unit>();
    }

    private Task<bool> DeleteAfspraakDialog() => this.Services.UI.DialogService.DisplayAlertAsync((System.Linq.Expressions.Expression<Func<string>>) (() => AppResources.DeleteAppointmentTitle), (System.Linq.Expressions.Expression<Func<string>>) (() => AppResources.DeleteAppointmentText), (System.Linq.Expressions.Expression<Func<string>>) (() => AppResources.DeleteLabel), (System.Linq.Expressions.Expression<Func<string>>) (() => AppResources.CancelLabel));

    private Task<bool> DeleteHerhaalAfspraakDialog() => this.Services.UI.DialogService.DisplayAlertAsync((System.Linq.Expressions.Expression<Func<string>>) (() => AppResources.DeleteRepeatedAppointmentTitle), (System.Linq.Expressions.Expression<Func<string>>) (() => AppResources.DeleteRepeatedAppointmentText), (System.Linq.Expressions.Expression<Func<string>>) (() => AppResources.DeleteLabel), (System.Linq.Expressions.Expression<Func<string>>) (() => AppResources.CancelLabel));
  }
}
