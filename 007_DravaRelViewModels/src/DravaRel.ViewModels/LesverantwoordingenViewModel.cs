/*
 * Runs the "verantwoorden" action for one lesson (Afspraak) and tracks its busy state,
 * connectivity and status banners. Initialize takes the Afspraak from navigation parameters, loads
 * its verantwoordingen, and mirrors the child VerantwoordingenViewModel's IsBusy into this model.
 * A click refreshes from the backend and asks for confirmation. When the account setting allows
 * it, the user can then copy registrations to related lessons. IsBusy is raised at the start of
 * the click flow and cleared when it ends, which gates the command in between.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using DynamicData.Binding;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using DravaRel.Models;
using DravaRel.Models.Entities.Accounts;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Extensions;
using DravaRel.Models.Exceptions.ServiceExceptions;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;
using Xamarin.Forms;
using System.Windows.Input;

namespace DravaRel.ViewModels
{
    public partial class LesverantwoordingenViewModel : ViewModelBase, IChildViewModel
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Afspraak _Afspraak = default!;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool _IsBusy = default;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool _IsConnected = default;

        public LesverantwoordingenViewModel(IModel model, IServices services, VerantwoordingenViewModel verantwoordingenViewModel)
            : base(model, services)
        {
            // The child is required because VerantwoordingenViewModel and
            // ShowNoRegistrationsPossibleStatusBar read it back through GetChildViewModel.
            AddChildViewModel(verantwoordingenViewModel ?? throw new ArgumentNullException(nameof(verantwoordingenViewModel)));

            // Keeps IsConnected updated for the lifetime of the view model, which drives both the
            // offline error path and HasNoConnectivityAndIsEmpty.
            this.SetupAndDisposeConnectivity(vm => vm.IsConnected);
        }

        public ICommand VerantwoordClickedCommand => Commands.GetLogCommand
        (
            execute: () => OnVerantwoordClicked(),
            canExecute: () => CanClickVerantwoord(),
            callerName: nameof(VerantwoordClickedCommand)
        );

        public Afspraak Afspraak
        {
            get => _Afspraak;
            private set
            {
                // Skips notifications when the same Afspraak is assigned again.
                if (Equals(_Afspraak, value)) return;

                _Afspraak = value;
                // Raising a change for the command property lets bindings re-read it after
                // CanClickVerantwoord's inputs changed.
                OnPropertyChanged(nameof(VerantwoordClickedCommand));
                OnPropertyChanged(nameof(ShowNoRegistrationsPossibleStatusBar));
                OnPropertyChanged(nameof(HasNoConnectivityAndIsEmpty));
                OnPropertyChanged(nameof(Afspraak));
            }
        }

        public VerantwoordingenViewModel VerantwoordingenViewModel
            => GetChildViewModel<VerantwoordingenViewModel>();

        /// <summary>
        /// Shows the banner only for a lesson that is already verantwoord when the user lacks the
        /// privilege to update it.
        /// </summary>
        public bool ShowNoRegistrationsPossibleStatusBar => Afspraak != null
                                                            && Afspraak.IsVerantwoord
                                                            && !VerantwoordingenViewModel.HasUpdateVerantwoordeLesPrivilege;

        public bool IsBusy
        {
            get => _IsBusy;
            internal set
            {
                // Skipping equal values avoids re-raising notifications on every mirrored update
                // from the child.
                if (_IsBusy == value) return;

                _IsBusy = value;
                OnPropertyChanged(nameof(VerantwoordClickedCommand));
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// True only when offline and the loaded lesson has no students, so there is nothing cached
        /// to show.
        /// </summary>
        public bool HasNoConnectivityAndIsEmpty => !IsConnected && Afspraak != null && Afspraak.Leerlingen.Count == 0;

        public bool IsConnected
        {
            get => _IsConnected;
            internal set
            {
                if (_IsConnected == value)
                    return;

                _IsConnected = value;
                OnPropertyChanged(nameof(VerantwoordClickedCommand));
                OnPropertyChanged(nameof(HasNoConnectivityAndIsEmpty));
                OnPropertyChanged(nameof(IsConnected));
            }
        }

        /// <summary>
        /// Routes the base-class entry point into the explicit IChildViewModel implementation so
        /// both paths share one body.
        /// </summary>
        public override IObservable<Unit> Initialize(INavigationParameters? parameters)
            => ((IChildViewModel)this).Initialize(parameters);

        IObservable<Unit> IChildViewModel.Initialize(INavigationParameters? parameters)
        {
            // When TryGetValue fails, param stays null, which matters in the reload condition
            // below.
            if (parameters!.TryGetValue<Afspraak?>("afspraak", out var param))
            {
                Afspraak = param;
                this.RaisePropertyChanged(() => VerantwoordClickedCommand);

                // notifyOnInitialValue copies the child's current IsBusy right away; afterwards
                // every change is mirrored, and the subscription is disposed with Subscriptions.
                _ = this.WhenValueChanged(vm => vm.VerantwoordingenViewModel.IsBusy, notifyOnInitialValue: true)
                    .Do(_ => IsBusy = VerantwoordingenViewModel.IsBusy)
                    .Subscribe()
                    .DisposeWith(Subscriptions);
            }

            // refresh is forwarded as forceRefresh. If the key holds false, the reload still runs
            // without forcing a refresh.
            var containsRefresh = parameters.TryGetValue<bool>("refresh", out var refresh);

            // Reloads only for a newly passed lesson or an explicit refresh request, never for
            // meetings and never while busy. For example, "refresh" alone with an already set
            // Afspraak reloads it, and a Meeting returns immediately.
            if (Afspraak != null && (param != null || containsRefresh)
                && Afspraak.Type != AfspraakType.Meeting && !IsBusy)
            {
                return Model.Afspraken.ExtendAfspraakWithVerantwoordingen(Afspraak, refresh).ToUnit();
            }

            return Observable.Return(Unit.Default);
        }

        private bool CanClickVerantwoord()
        {
            // The lesson must have started or finished and not yet be verantwoord; the IsBusy
            // check blocks repeated taps while a click is running.
            return !IsBusy
                   && Afspraak != null
                   && !Afspraak.IsVerantwoord
                   && Afspraak.Period.IsNowOrInThePast;
        }

        private IObservable<Unit> OnVerantwoordClicked()
        {
            // Set before anything else so the command disables immediately.
            IsBusy = true;

            // Offline short-circuits into a NoInternetConnectionException; online forces a backend
            // refresh and passes its in-sync flag to the dialog flow.
            var clicked = !IsConnected
                          ? Observable.Throw<Unit>(new NoInternetConnectionException())
                          : Model.Afspraken.ExtendAfspraakWithVerantwoordingen(Afspraak, forceRefresh: true)
                              .SelectMany(OnVerantwoordingenSynced);

            // IsBusy is reset on the main thread whether the flow completes or fails, and errors
            // are then handled by the default handler.
            return clicked.FinallyOnMainThread(() => IsBusy = false).CatchDefaultOnError(Services);
        }

        private IObservable<Unit> OnVerantwoordingenSynced(bool isAfspraakInSyncWithBackend)
        {
            // A declined dialog filters out the value, so nothing further runs. On confirmation,
            // the list of lessons to copy to (possibly empty) is passed on.
            return ShowVerantwoordLesDialog(isAfspraakInSyncWithBackend)
                .Where(shouldVerantwoordLes => shouldVerantwoordLes)
                .SelectMany(GetAfsprakenToCopyRegistratiesTo())
                .SelectMany(OnAfsprakenToCopyRegistratiesToSelected)
                .FinallyOnMainThread(OnVerantwoordFinally);
        }

        /// <summary>
        /// Re-evaluates the banner, since IsVerantwoord may have changed.
        /// </summary>
        private void OnVerantwoordFinally()
        {
            this.RaisePropertyChanged(() => ShowNoRegistrationsPossibleStatusBar);
        }

        private IObservable<IList<Afspraak>> GetAfsprakenToCopyRegistratiesTo()
        {
            // Emits nothing when there are no related lessons or the user declines copying;
            // otherwise it emits the full related list.
            var copyRegistratieTo = Observable.FromAsync(() => Model.Afspraken.GetGerelateerdeAfspraken(Afspraak))
                                              .Where(gerelateerde => gerelateerde.Count > 0)
                                              .SelectMany(gerelateerde =>
                                                  ShowRegistratiesOvernemenDialog(gerelateerde.Count)
                                                      .Where(overnemen => overnemen)
                                                      .Select(_ => gerelateerde));

            // The account setting is checked at subscription time. With the setting off, or when
            // nothing was emitted, DefaultIfEmpty emits an empty list so the chain continues.
            return Observable
                  .If(() => Model.Accounts.ActiveUserAccount.HasInstelling(InstellingName.RegistratiesOvernemenBijVerantwoorden),
                        copyRegistratieTo)
                  .DefaultIfEmpty(new List<Afspraak>());
        }

        private IObservable<bool> ShowVerantwoordLesDialog(bool isAfspraakInSyncWithBackend)
        {
            return Observable.FromAsync(async () =>
            {
                // The out-of-sync message is chosen when the refresh reports the lesson differs
                // from the backend.
                Expression<Func<string>> dialogMessage = isAfspraakInSyncWithBackend
                                                        ? () => AppResources.VerantwoordLesDialogMessage
                                                        : () => AppResources.VerantwoordLesOutOfSyncDialogMessage;

                // Resolves true when the VerantwoordLabel button is chosen, which the caller
                // filters on.
                return await Services.UI.DialogService.DisplayAlertAsync(
                                                            () => AppResources.VerantwoordLesDialogTitle,
                                                            dialogMessage,
                                                            () => AppResources.VerantwoordLabel,
                                                            () => AppResources.CancelLabel);
            })
            .SubscribeOn(RxApp.MainThreadScheduler);
        }

        private IObservable<bool> ShowRegistratiesOvernemenDialog(int gerelateerdeCount)
        {
            return Observable.FromAsync(async () =>
            {
                // Singular wording for exactly one related lesson and plural for any other count,
                // e.g. 3 gives the multiple message.
                Expression<Func<string>> dialogMessage = gerelateerdeCount == 1
                                                        ? () => AppResources.RegistratiesOvernemenSingleDialogMessage
                                                        : () => AppResources.RegistratiesOvernemenMultipleDialogMessage;

                return await Services.UI.DialogService.DisplayAlertAsync(
                                                            () => AppResources.RegistratiesOvernemenDialogTitle,
                                                            dialogMessage,
                                                            () => AppResources.OvernemenLabel,
                                                            () => AppResources.NietOvernemenLabel);
            })
            .SubscribeOn(RxApp.MainThreadScheduler);
        }

        private IObservable<Unit> ShowRegistratiesOvernemenSnackbar()
        {
            // Deferred so SnackbarData is assigned only on subscription, on the main thread.
            return Observable.Defer(() =>
            {
                SnackbarData = new SnackbarData(AppResources.RegistratiesOvernemenSuccessMessage);

                return Observable.Return(Unit.Default);
            })
            .SubscribeOn(RxApp.MainThreadScheduler);
        }

        private IObservable<Unit> ShowRegistratiesOvernemenErrorDialog(IList<Afspraak> failedAfspraken)
        {
            return Observable.FromAsync(async () =>
            {
                var info = string.Join(", ", failedAfspraken.Select(a => $"Lesuur {a.Lesuur}"));

                await Services.UI.DialogService.ShowRegistrationOvernemenErrorDialog();
            })
            .SubscribeOn(RxApp.MainThreadScheduler);
        }

        private IObservable<Afspraak> OnVerantwoordingenOvernemenFailure(Afspraak gerelateerde)
        {
            // A successful copy emits nothing; a failure is swallowed and emits the related
            // lesson, so merging these results yields exactly the failed lessons.
            return Model.Afspraken.RegistratiesOvernemen(Afspraak, gerelateerde)
                .ToObservable()
                .SelectMany(Observable.Empty<Afspraak>())
                .Catch(Observable.Return(gerelateerde));
        }

        private IObservable<Unit> OnVerantwoordRecentLesSuccess(IList<Afspraak> failed)
        {
            // Any failure shows the error dialog instead of the success snackbar, so a partial
            // failure still reports as an error.
            return failed.Any()
                    ? ShowRegistratiesOvernemenErrorDialog(failed)
                    : ShowRegistratiesOvernemenSnackbar();
        }
    }
}
