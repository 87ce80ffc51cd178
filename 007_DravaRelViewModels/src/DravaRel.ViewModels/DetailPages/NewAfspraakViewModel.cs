/*
 * Runs a modal page that creates a new appointment for the active user. Initialize fills the date
 * and time fields from an optional "datumTijd" parameter or the current time and loads the current
 * lesperiode, but skips both when a "refresh" parameter is present. The OnPropertyChanged override
 * keeps Begin, Einde, StartTime and EndTime consistent and flags UserChangedInhoud when an
 * editable field changes. Saving awaits the UpdateInhoud delegate, builds a Period, asks the model
 * to create the appointment and navigates back with the result. Cancel and the hardware back
 * button ask for confirmation only when edits were flagged and Inhoud differs from the content
 * captured after initialization.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows.Input;
using DravaRel.Models;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Entities.Personen;
using DravaRel.Models.Entities.Schoolstructuur;
using DravaRel.Models.Extensions;
using DravaRel.Utils;
using DravaRel.Utils.Services;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;
using Prism.AppModel;
using Prism.Common;
using Prism.Navigation;
using ReactiveUI;
using Xamarin.Forms;

namespace DravaRel.ViewModels
{
    public class NewAfspraakViewModel : ViewModelBase, IModalViewModel, IApplicationLifecycleAware,
        IDestructible
    {
        private bool isConnected;
        private bool isBusy;

        private Period lesperiode;

        private string title;

        private string location;

        private bool heleDag;

        private DateTime begin;

        private TimeSpan startTime;

        private DateTime einde;

        private TimeSpan endTime;

        private string inhoud;

        private string processedHtml;

        /// <summary>
        /// Snapshot of ProcessedHtml, taken on the main thread during initialization. GoBack
        /// compares Inhoud with it to decide whether leaving would discard anything.
        /// </summary>
        private string? originalParsedInhoud;

        /// <summary>
        /// Assigned from outside the view model. OnSaveClicked invokes and awaits it before reading
        /// Inhoud, so it must be set before SaveClickCommand runs.
        /// </summary>
        private Func<Task> updateInhoud;

        /// <summary>
        /// OnPropertyChanged sets this to true whenever Title, Begin, Einde, StartTime, EndTime or
        /// Inhoud raise a change. InitializeStartAndDuration resets it to false.
        /// </summary>
        private bool userChangedInhoud;

        public NewAfspraakViewModel(IModel model, IServices services) : base(model, services)
        {
            this.SetupAndDisposeConnectivity(vm => vm.IsConnected);
        }

        /// <summary>
        /// Each read calls GetLogCommand again. Setters raise PropertyChanged under the command
        /// names so that bindings read the command again and re-evaluate its CanExecute.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Breaks Binding")]
        public ICommand CancelClickCommand =>
            Commands.GetLogCommand(async () => await GoBack(), () => !IsBusy, nameof(CancelClickCommand));

        /// <summary>
        /// CanExecute checks only the title. Connectivity is checked inside OnSaveClicked, which
        /// shows a no-internet dialog instead of saving.
        /// </summary>
        public ICommand SaveClickCommand =>
            Commands.GetLogCommand(() => OnSaveClicked(), () => CanSaveAfspraak, nameof(SaveClickCommand));

        /// <summary>
        /// Moves focus to the element passed as the command parameter. A null parameter does
        /// nothing.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Breaks Binding")]
        public ICommand FocusReturnCommand => new Command<VisualElement?>(element => { element?.Focus(); });

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Breaks Binding")]
        public bool IsConnected
        {
            get => isConnected;
            internal set
            {
                if (isConnected == value) return;
                isConnected = value;
                OnPropertyChanged(nameof(SaveClickCommand));
                OnPropertyChanged(nameof(IsConnected));
            }
        }

        public bool IsBusy
        {
            get => isBusy;
            internal set
            {
                if (isBusy == value) return;
                isBusy = value;
                OnPropertyChanged(nameof(CancelClickCommand));
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        public Period Lesperiode
        {
            get => lesperiode;
            internal set
            {
                if (Equals(lesperiode, value)) return;
                lesperiode = value;
                OnPropertyChanged(nameof(Lesperiode));
            }
        }

        public string Title
        {
            get => title;
            set
            {
                if (string.Equals(title, value, StringComparison.Ordinal)) return;
                title = value;
                OnPropertyChanged(nameof(SaveClickCommand));
                OnPropertyChanged(nameof(CanSaveAfspraak));
                OnPropertyChanged(nameof(Title));
            }
        }

        public string Location
        {
            get => location;
            set
            {
                if (string.Equals(location, value, StringComparison.Ordinal)) return;
                location = value;
                OnPropertyChanged(nameof(SaveClickCommand));
                OnPropertyChanged(nameof(Location));
            }
        }

        public bool HeleDag
        {
            get => heleDag;
            set
            {
                if (heleDag == value) return;
                heleDag = value;
                OnPropertyChanged(nameof(SaveClickCommand));
                OnPropertyChanged(nameof(HeleDag));
            }
        }

        public DateTime Begin
        {
            get => begin;
            set
            {
                if (DateTime.Equals(begin, value)) return;
                begin = value;
                OnPropertyChanged(nameof(SaveClickCommand));
                OnPropertyChanged(nameof(Begin));
            }
        }

        public TimeSpan StartTime
        {
            get => startTime;
            set
            {
                if (TimeSpan.Equals(startTime, value)) return;
                startTime = value;
                OnPropertyChanged(nameof(SaveClickCommand));
                OnPropertyChanged(nameof(StartTime));
            }
        }

        public DateTime Einde
        {
            get => einde;
            set
            {
                if (DateTime.Equals(einde, value)) return;
                einde = value;
                OnPropertyChanged(nameof(SaveClickCommand));
                OnPropertyChanged(nameof(Einde));
            }
        }


        public TimeSpan EndTime
        {
            get => endTime;
            set
            {
                if (TimeSpan.Equals(endTime, value)) return;
                endTime = value;
                OnPropertyChanged(nameof(SaveClickCommand));
                OnPropertyChanged(nameof(EndTime));
            }
        }

        public string Inhoud
        {
            get => inhoud;
            set
            {
                if (string.Equals(inhoud, value, StringComparison.Ordinal)) return;
                inhoud = value;
                OnPropertyChanged(nameof(SaveClickCommand));
                OnPropertyChanged(nameof(Inhoud));
            }
        }

        public string? ProcessedHtml
        {
            get => processedHtml;
            set
            {
                if (string.Equals(processedHtml, value, StringComparison.Ordinal)) return;
                processedHtml = value;
                OnPropertyChanged(nameof(ProcessedHtml));
            }
        }

        public Func<Task> UpdateInhoud
        {
            get => updateInhoud;
            set
            {
                if (Equals(UpdateInhoud, value)) return;
                updateInhoud = value;
                OnPropertyChanged(nameof(SaveClickCommand));
                OnPropertyChanged(nameof(UpdateInhoud));
            }
        }

        /// <summary>
        /// Only the title is required: a null or empty Title disables saving.
        /// </summary>
        public bool CanSaveAfspraak => !string.IsNullOrEmpty(Title);

        internal bool UserChangedInhoud
        {
            get => userChangedInhoud;
            set
            {
                if (userChangedInhoud == value) return;
                userChangedInhoud = value;
                OnPropertyChanged(nameof(UserChangedInhoud));
            }
        }

        /// <summary>
        /// One-hour gap that OnPropertyChanged uses when it shifts the start or end time to keep
        /// them apart on a single-day appointment.
        /// </summary>
        private static TimeSpan DefaultDuration => new TimeSpan(1, 0, 0);

        public override IObservable<Unit> Initialize(INavigationParameters parameters)
        {
            // On a refresh, the page keeps the values the user already entered.
            if (!parameters.ContainsKey("refresh"))
            {
                Inhoud = string.Empty;
                // When "datumTijd" is missing, datumTijd keeps its default of DateTime.MinValue,
                // which InitializeStartAndDuration replaces with the current time.
                parameters.TryGetValue("datumTijd", out DateTime datumTijd);
                InitializeStartAndDuration(datumTijd);

                // The period shown ends one day before the End the model returns.
                Model.Schoolstructuur
                    .GetLesperiode(AppDateTime.Now)
                    .DoOnMainThread(lesperiode =>
                        Lesperiode = new Period(lesperiode.Begin, lesperiode.End.AddDays(-1)))
                    .ToUnit()
                    .SubscribeDefaultOnError(Services)
                    .DisposeWith(Subscriptions);


                // Queued to the main thread, so the snapshot holds whatever ProcessedHtml contains
                // when that queued work runs.
                Device.BeginInvokeOnMainThread(() => { originalParsedInhoud = ProcessedHtml; });
            }

            return Observable.Return(Unit.Default);
        }

        /// <summary>
        /// Returns true in every case, reporting the press as handled. Any navigation goes through
        /// CancelClickCommand, and only while the page is not busy.
        /// </summary>
        public bool OnBackButtonPressed()
        {
            if (CancelClickCommand.CanExecute(null))
            {
                CancelClickCommand.Execute(null);
            }

            return true;
        }

        [SuppressMessage("Maintainability", "CA1502:AvoidExcessiveComplexity",
            Justification = "Too many checks to split into seperate methods")]
        protected override void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // The flag marks unsaved work. GoBack still leaves without asking when Inhoud equals
            // the snapshot, even if only the title or times changed.
            if (eventArgs.PropertyName == nameof(Title)
                || eventArgs.PropertyName == nameof(Begin)
                || eventArgs.PropertyName == nameof(Einde)
                || eventArgs.PropertyName == nameof(StartTime)
                || eventArgs.PropertyName == nameof(EndTime)
                || eventArgs.PropertyName == nameof(Inhoud))
            {
                UserChangedInhoud = true;
            }

            // Moving Begin past Einde drags Einde along. The nested Einde notification then finds
            // the dates equal and stops.
            if (eventArgs.PropertyName == nameof(Begin)
                && Begin.Date > Einde.Date)
            {
                Einde = Begin;
            }

            if (eventArgs.PropertyName == nameof(Einde)
                && Einde.Date < Begin.Date)
            {
                Begin = Einde;
            }

            // On a single-day appointment, the end is kept after the start. For example, StartTime
            // 10:00 against EndTime 09:30 gives EndTime 11:00, capped through Min at 23:59:59.
            if ((eventArgs.PropertyName == nameof(StartTime)
                 || eventArgs.PropertyName == nameof(Begin)
                 || eventArgs.PropertyName == nameof(Einde))
                && Begin.Date == Einde.Date
                && StartTime >= EndTime)
            {
                EndTime = StartTime.Add(DefaultDuration).Min(new TimeSpan(23, 59, 59));
            }

            // The reverse case moves the start to one hour before the end, floored through Max at
            // 00:00. EndTime 00:00 sets StartTime to 00:00, and that change then pushes EndTime to
            // 01:00 through the rule above.
            if (eventArgs.PropertyName == nameof(EndTime)
                && Begin.Date == Einde.Date
                && EndTime <= StartTime)
            {
                StartTime = EndTime.Add(-DefaultDuration).Max(new TimeSpan(0, 0, 0));
            }

            // Adjustments made above raise their own notifications through this method first. Only
            // then is the notification for the original property forwarded.
            base.OnPropertyChanged(eventArgs);
        }

        private async Task GoBack()
        {
            // Leaves without a dialog when nothing was flagged or Inhoud matches the initial
            // snapshot. Otherwise the dialog result decides.
            var goBack = !UserChangedInhoud || Inhoud == this.originalParsedInhoud;

            if (!goBack)
                goBack = await UserAbortsChanges();

            if (goBack)
            {
                await Services.UI.NavigationService.GoBackAsync(null, true);
            }
        }

        private Task<bool> UserAbortsChanges() =>
            Services.UI.DialogService.DisplayAlertAsync(() => AppResources.CancelChangesDialogTitle, null,
                () => AppResources.Yes, () => AppResources.No);

        /// <summary>
        /// The UpdateInhoud task is awaited on the main thread scheduler before any field is read.
        /// FinallyOnMainThread clears IsBusy after a successful save, a failed save or the
        /// no-internet dialog.
        /// </summary>
        private IObservable<Unit> OnSaveClicked() =>
            UpdateInhoud()
                .ToObservable(RxApp.MainThreadScheduler)
                .SelectMany(_ =>
                {
                    IsBusy = true;
                    if (!IsConnected) return Services.UI.DialogService.ShowNoInternetDialog().ToObservable();

                    // A whole-day appointment runs from midnight on Begin to midnight after Einde.
                    // If Begin and Einde fall on the same day, that is a 24-hour period. Otherwise
                    // StartTime and EndTime are added to the two dates, for example 09:00 and
                    // 10:00.
                    var start = HeleDag ? TimeSpan.FromDays(0) : StartTime;
                    var end = HeleDag ? TimeSpan.FromDays(1) : EndTime;
                    var period = new Period(Begin.Date.Add(start), Einde.Date.Add(end));

                    // The active user's Medewerker is the only participant, and Location is passed
                    // as a one-element array.
                    var nieuweAfspraak = Model.Afspraken.CreateAfspraak(period,
                        new Medewerker[] {Model.Accounts.ActiveUserAccount.Medewerker}, Inhoud,
                        new[] {Location}, Title);

                    return nieuweAfspraak
                        .SelectMany(OnAfspraakCreated)
                        .CatchDefaultOnError(Services);
                })
                .FinallyOnMainThread(() => IsBusy = false);

        /// <summary>
        /// Returns to the previous page with the created afspraak, refresh set to false and a
        /// success snackbar. The previous page receives these as navigation parameters.
        /// </summary>
        private IObservable<Unit> OnAfspraakCreated(Afspraak afspraak)
        {
            var snackBarData = new SnackbarData(AppResources.AppointmentCreated, Icons.CheckCircle,
                Colors.SuccessDefault);
            return Services.UI.NavigationService
                .GoBackAsync(new NavigationParameters {{"goBack", true}, {"refresh", false}, {"afspraak", afspraak}, {"showSnackbar", snackBarData}})
                .ToObservable()
                .ToUnit();
        }

        /// <summary>
        /// Setting Begin first drags the default Einde forward. Setting StartTime then moves
        /// EndTime through OnPropertyChanged, because the default EndTime of 00:00 is never after
        /// it. For example, 14:20 gives StartTime 14:20 and EndTime 15:20.
        /// </summary>
        private void InitializeStartAndDuration(DateTime begin)
        {
            if (begin == DateTime.MinValue)
            {
                begin = AppDateTime.Now;
            }

            Begin = begin.Date;
            Einde = begin.Date;

            StartTime = begin.TimeOfDay;

            // The assignments above have just set the flag, so it is cleared to make a fresh form
            // count as unchanged.
            UserChangedInhoud = false;
        }
    }
}
