/*
 * Shows one appointment passed in through navigation and lets the user delete it. Initialize reads
 * the "afspraak" and optional "refresh" parameters and derives the lesson flag, delete eligibility
 * and title from them. For appointments that are not external, it returns the model's
 * detail-loading observable. The delete command is enabled only while CanDelete is true and IsBusy
 * is false, and both setters raise a change for the command's name so bindings re-read it.
 * Deleting asks for confirmation, deletes through the model, navigates back with a snackbar
 * parameter, and clears IsBusy on the main thread afterwards.
 */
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
      // A null child view model throws before anything is registered; the two typed properties
      // below fetch these children back by type.
      this.AddChildViewModel((IChildViewModel) lessonViewModel ?? throw new ArgumentNullException(nameof (lessonViewModel)));
      this.AddChildViewModel((IChildViewModel) appointmentViewModel ?? throw new ArgumentNullException(nameof (appointmentViewModel)));
    }

    public LessonViewModel LessonViewModel => this.GetChildViewModel<LessonViewModel>();

    public AppointmentViewModel AppointmentViewModel => this.GetChildViewModel<AppointmentViewModel>();

    /// <summary>
    /// The getter builds its command on every read, so raising a change for "AfspraakDeleteCommand"
    /// makes bindings fetch one whose can-execute reflects the current CanDelete and IsBusy.
    /// </summary>
    public ICommand AfspraakDeleteCommand => Commands.GetLogCommand(() => this.OnAfspraakDeleteClicked(), () => this.CanDelete && !this.IsBusy);

    public bool HasOnderwijstijd { get => this.hasOnderwijstijd; private set { if (this.hasOnderwijstijd == value) return; this.hasOnderwijstijd = value; this.OnPropertyChanged(nameof (HasOnderwijstijd)); } }

    public bool CanDelete { get => this.canDelete; private set { if (this.canDelete == value) return; this.canDelete = value; this.OnPropertyChanged("AfspraakDeleteCommand"); this.OnPropertyChanged(nameof (CanDelete)); } }

    public bool IsBusy { get => this.isBusy; private set { if (this.isBusy == value) return; this.isBusy = value; this.OnPropertyChanged("AfspraakDeleteCommand"); this.OnPropertyChanged(nameof (IsBusy)); } }

    public string Title { get => this.title; private set { if (string.Equals(this.title, value, StringComparison.Ordinal)) return; this.title = value; this.OnPropertyChanged(nameof (Title)); } }

    public override IObservable<Unit> Initialize(Prism.Navigation.INavigationParameters parameters)
    {
      // If "refresh" is absent, refresh stays false and the model is asked for details without
      // forcing a reload.
      parameters.TryGetValue<bool>("refresh", out bool refresh);
      if (parameters.TryGetValue<Afspraak>("afspraak", out Afspraak selectedAfspraak))
      {
        this.afspraak = selectedAfspraak;
        this.HasOnderwijstijd = this.afspraak.HasOnderwijstijd;
        // All four conditions must hold: for example, a private NietOnderwijs appointment without
        // onderwijstijd and with no NietDoorgegaan participation is deletable, while failing any
        // one of them leaves it read-only.
        this.CanDelete = this.afspraak.Type == AfspraakType.NietOnderwijs && !this.HasOnderwijstijd && !this.afspraak.Deelnames.Any<Deelname>(x => x.Type == DeelnameType.NietDoorgegaan) && this.afspraak.IsPrive;
        this.Title = this.HasOnderwijstijd ? AppResources.LessonLabel : AppResources.AppointmentLabel;
        // External appointments skip detail loading and fall through to the immediately completing
        // observable below.
        if (this.afspraak.Type != AfspraakType.Extern)
          return this.Model.Afspraken.ExtendAfspraakWithDetails(this.afspraak, refresh);
      }
      // Also reached when no "afspraak" parameter is present; the afspraak field then keeps its
      // previous value.
      return Observable.Return<Unit>(Unit.Default);
    }

    private IObservable<Unit> OnAfspraakDeleteClicked()
    {
      // Set before the dialog opens so the command is disabled and a second tap cannot start
      // another delete.
      this.IsBusy = true;
      // The dialog is chosen by HerhaalStatus, and Where drops a false answer, so Cancel completes
      // without deleting or navigating. On success, GoBackAsync passes a snackbar confirming the
      // deletion. Errors are handled by CatchDefaultOnError, and Finally resets IsBusy on the main
      // thread in every case.
      return Observable.SelectMany<Unit, Prism.Navigation.INavigationResult>(Observable.SelectMany<bool, Unit>(Observable.Where<bool>(Observable.FromAsync<bool>(() => this.afspraak.HerhaalStatus == HerhaalStatus.GeenHerhaalafspraak ? this.DeleteAfspraakDialog() : this.DeleteHerhaalAfspraakDialog()), delete => delete), _ => this.Model.Afspraken.DeleteAfspraak(this.afspraak)), _ => this.Services.UI.NavigationService.GoBackAsync(new Prism.Navigation.NavigationParameters()
      {
        {
          "showSnackbar",
          new SnackbarData(AppResources.AppointmentDeleted, Icons.CheckCircle, Colors.SuccessDefault)
        }
      }, null, true)).CatchDefaultOnError<Prism.Navigation.INavigationResult>(this.Services).FinallyOnMainThread<Unit>(() => this.IsBusy = false).ToUnit<Unit>();
    }

    private Task<bool> DeleteAfspraakDialog() => this.Services.UI.DialogService.DisplayAlertAsync(() => AppResources.DeleteAppointmentTitle, () => AppResources.DeleteAppointmentText, () => AppResources.DeleteLabel, () => AppResources.CancelLabel);

    /// <summary>
    /// Same buttons as the single-appointment dialog; only the title and text differ, for
    /// appointments in a repeat series.
    /// </summary>
    private Task<bool> DeleteHerhaalAfspraakDialog() => this.Services.UI.DialogService.DisplayAlertAsync(() => AppResources.DeleteRepeatedAppointmentTitle, () => AppResources.DeleteRepeatedAppointmentText, () => AppResources.DeleteLabel, () => AppResources.CancelLabel);
  }
}
