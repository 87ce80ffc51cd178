/*
 * Drives a modal screen where the user picks absence reasons for one participant of an appointment
 * and sends that selection. Initialize reads the participant and appointment from the navigation
 * parameters. It builds a DynamicData pipeline of selectable reasons and assigns it to Redenen
 * once the type list has been refreshed. OnRedenClicked applies the single- and multi-select rules
 * to each click. ReadyToSend gates sending on connectivity, the appointment date and a real change
 * from the stored justifications. OnSendClicked posts the selection, shows a dialog on a conflict
 * and closes the modal after the upload.
 */
using DynamicData;
using DynamicData.Binding;
using DravaRel.Models;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Entities.Agenda.Verantwoordingen;
using DravaRel.Models.Extensions;
using DravaRel.Utils.Services;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;
using Prism.AppModel;
using Prism.Common;
using Prism.Navigation;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DravaRel.ViewModels
{
    public class VerantwoordingRegistratieViewModel : ViewModelBase, IModalViewModel, IApplicationLifecycleAware
    {
        private LeerlingDeelnemer deelnemer;
        private Afspraak afspraak;
        private ReadOnlyObservableCollection<SelectableReden> redenen;
        private bool isBusy;
        private bool isConnected;

        public VerantwoordingRegistratieViewModel(IModel model, IServices services) : base(model, services)
        {
            // Hands the IsConnected selector to the connectivity extension; the IsConnected setter
            // then notifies ReadyToSend and SendClickCommand.
            this.SetupAndDisposeConnectivity(vm => vm.IsConnected);
        }

        public LeerlingDeelnemer Deelnemer
        {
            get => deelnemer;
            private set
            {
                if (Equals(deelnemer, value)) return;
                deelnemer = value;

                // The command getters build a new command on every read, so raising their names
                // makes bindings fetch one with a freshly evaluated canExecute.
                OnPropertyChanged(nameof(UserMadeChanges));
                OnPropertyChanged(nameof(ReadyToSend));
                OnPropertyChanged(nameof(SendClickCommand));
                OnPropertyChanged(nameof(RedenClickCommand));

                OnPropertyChanged();
            }
        }

        public Afspraak Afspraak
        {
            get => afspraak;
            internal set
            {
                if (Equals(afspraak, value)) return;
                afspraak = value;

                OnPropertyChanged(nameof(SendClickCommand));
                OnPropertyChanged(nameof(ReadyToSend));

                OnPropertyChanged();
            }
        }

        public ReadOnlyObservableCollection<SelectableReden> Redenen
        {
            get => redenen;
            internal set
            {
                if (Equals(Redenen, value)) return;
                redenen = value;

                OnPropertyChanged(nameof(UserMadeChanges));
                OnPropertyChanged(nameof(ReadyToSend));
                OnPropertyChanged(nameof(SendClickCommand));
                OnPropertyChanged(nameof(RedenClickCommand));

                OnPropertyChanged();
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
                OnPropertyChanged(nameof(ReadyToSend));
                OnPropertyChanged(nameof(SendClickCommand));

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Compares the selectable reasons already recorded on Deelnemer with the current
        /// selection, where items disabled because of a parallel lesson don't count. For example,
        /// stored {A} and selected {A} gives false, while selected {A, B} gives counts 1 vs 2 and
        /// so true.
        /// </summary>
        public bool UserMadeChanges
        {
            get
            {
                // Redenen stays null until Initialize has bound data, so send stays disabled
                // before that.
                if (Redenen == null) return false;

                var originalVerantwoordedEntries = Deelnemer.Verantwoordingen
                    .Select(v => v.Reden)
                    .Where(v => v.Type.IsSelectable())
                    .ToList();

                var selectedRedenen = Redenen
                    .Where(r => !r.IsDisabledDueToPresentInParallelLesson)
                    .Select(s => s.Reden)
                    .ToList();

                // Equal counts plus every stored reason being selected counts as an unchanged
                // state.
                var equalState = originalVerantwoordedEntries.Count == GetSelectedRedenen().Count
                    && originalVerantwoordedEntries.All(previous => GetSelectedRedenen().Contains(previous));

                return !equalState;
            }
        }

        /// <summary>
        /// Cancelling is blocked while a send is in progress.
        /// </summary>
        public ICommand CancelClickCommand =>
            Commands.GetLogCommand(async () => await GoBack(), () => !IsBusy);

        public ICommand SendClickCommand =>
            Commands.GetLogCommand(() => OnSendClicked(), () => ReadyToSend);

        /// <summary>
        /// With canExecute null the command is always enabled; OnRedenClicked ignores disabled
        /// items itself.
        /// </summary>
        public ICommand RedenClickCommand =>
            Commands.GetLogCommand<SelectableReden>(
                async (selectableReden) => await OnRedenClicked(selectableReden),

                canExecute: null
            );

        /// <summary>
        /// The appointment must begin before tomorrow's date. At 15:00 on day D, an appointment on
        /// day D passes, but one on D+1 does not. If Afspraak is null, the lifted comparison yields
        /// false.
        /// </summary>
        public bool ReadyToSend => !IsBusy && IsConnected &&
            Afspraak?.Period.Begin.Date < AppDateTime.Now.AddDays(1).Date && UserMadeChanges;

        public bool IsConnected
        {
            get => isConnected;
            internal set
            {
                if (isConnected == value) return;
                isConnected = value;

                OnPropertyChanged(nameof(ReadyToSend));
                OnPropertyChanged(nameof(SendClickCommand));

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Always returns true, so the platform back action is consumed even when cancelling is
        /// blocked.
        /// </summary>
        public bool OnBackButtonPressed()
        {
            if (CancelClickCommand.CanExecute(null))
            {
                CancelClickCommand.Execute(null);
            }

            return true;
        }

        /// <summary>
        /// Without a "deelnemer" parameter nothing is loaded and Redenen stays null.
        /// </summary>
        public override IObservable<Unit> Initialize(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("deelnemer"))
            {
                Deelnemer = parameters.GetValue<LeerlingDeelnemer>("deelnemer");
                Afspraak = parameters.GetValue<Afspraak>("afspraak");

                // Keeps selectable types that are active with an active default reason, or that
                // already appear in one of the participant's justifications. They are sorted by
                // Type and wrapped with the existing justifications and the PresentInOtherLesson
                // flag. The bound collection is live, and the subscription ends with
                // Subscriptions.
                Model.Verantwoordingen.Types.ToObservableChangeSet()
                    .Filter(t => t.Type.IsSelectable())
                    .Filter(t => t.IsActief && t.Redenen.Any(r => r.IsActief && r.IsStandaard) ||

                            (Deelnemer.Verantwoordingen.Select(v => v.Reden)
                                    .Any(r => r.Type == t.Type)))

                    .Sort(SortExpressionComparer<TypeEntry>.Ascending(t => t.Type))

                    .Transform(
                        t => new SelectableReden(t, Deelnemer.Verantwoordingen, Deelnemer.PresentInOtherLesson))

                    .Bind(out var data)
                    .Subscribe()
                    .DisposeWith(Subscriptions);

                // Refreshes the reason types first. Redenen is assigned only after that emits, so
                // the bound data reflects the refreshed list.
                return Model.Verantwoordingen
                    .UpdateVerantwoordingTypesAsync(false)
                    .DoOnMainThread(_ =>
                    {
                        // An existing Redenen is kept. An empty result leaves it null, which keeps
                        // UserMadeChanges and ReadyToSend false.
                        Redenen = Redenen ?? (data.Count > 0 ? data : null);
                    })
                    .FinallyOnMainThread(() => RaisePropertyChanged(() => ReadyToSend));
            }

            return Observable.Return(Unit.Default);
        }

        /// <summary>
        /// True when the participant is present in another lesson and no reason is selected.
        /// </summary>
        private static bool ShouldReSelectAbsent(
            LeerlingDeelnemer deelnemer, IEnumerable<SelectableReden> redenen) =>

            deelnemer.PresentInOtherLesson && redenen.All(r => !r.IsSelected);

        /// <summary>
        /// Collects the selected reasons that are not disabled by a parallel lesson. This list is
        /// also what OnSendClicked uploads.
        /// </summary>
        private List<Reden> GetSelectedRedenen() => Redenen
            .Where(r => r.IsSelected && !r.IsDisabledDueToPresentInParallelLesson)
            .Select(r => r.Reden)
            .ToList();

        private async Task<Unit> GoBack(bool force = false)
        {
            // Forced calls and states with nothing sendable close straight away. Otherwise the
            // modal closes only when the confirmation dialog returns true.
            if (force || ReadyToSend == false
                   || await Services.UI.DialogService.DisplayAlertAsync(() => AppResources.CancelChangesDialogTitle, null, () => AppResources.Yes, () => AppResources.No))
            {
                await Services.UI.NavigationService.GoBackAsync(useModalNavigation: true);
            }

            return Unit.Default;
        }

        private IObservable<Unit> OnSendClicked()
        {
            // Set before the call so the Send and Cancel commands are disabled;
            // FinallyOnMainThread clears the flag on completion or error.
            IsBusy = true;

            // A ConflictException is replaced by the conflict dialog. After completion,
            // GoBack(true) closes the modal without asking. Other errors go to
            // CatchDefaultOnError.
            return Model.Afspraken
                .UpdateVerantwoordingSelection(Afspraak, Deelnemer, GetSelectedRedenen())
                .FinallyOnMainThread(() => IsBusy = false)

                .Catch<Unit, Utils.Http.ServiceExceptions.ConflictException>(_ =>

                    Services.UI.DialogService.ShowVerantwoordingConflictDialog().ToObservable())

                .ObserveOn(RxApp.MainThreadScheduler)

                .Do(_ =>
                {
                },
                async () => await GoBack(true))

                .CatchDefaultOnError(Services);
        }

        /// <summary>
        /// Clicks on disabled items do nothing.
        /// </summary>
        private Task OnRedenClicked(SelectableReden selectableReden)
        {
            if (!selectableReden.IsEnabled)
            {
                return Task.CompletedTask;
            }

            // Deselect all redenen that CAN only be selected apart from the redenen of the selectableReden
            Func<SelectableReden, bool> predicate = selectableReden.Reden.IsMultiSelect
                ? new Func<SelectableReden, bool>(sr => !sr.Reden.IsMultiSelect)
                : new Func<SelectableReden, bool>(sr => sr != selectableReden);

            // Clicking a multi-select reason clears only the single-select ones. Clicking a
            // single-select reason clears every other reason, so for selected {M1, M2}, clicking
            // single-select S leaves only S toggled.
            Redenen
                .Where(predicate)
                .ForEach(sr => sr.IsSelected = false);

            // Toggle the selectablereden's IsSelected
            selectableReden.IsSelected = !selectableReden.IsSelected;

            // If the participant attends another lesson and the click left nothing selected, the
            // LaatZien reason is selected again.
            if (ShouldReSelectAbsent(Deelnemer, Redenen))
            {
                Redenen.FirstOrDefault(r => r.Reden.Type == RedenType.LaatZien)
                    .IsSelected = true;
            }

            // Selection changes don't pass through any setter here, so ReadyToSend and the send
            // button must be refreshed by hand.
            RaisePropertyChanged(() => ReadyToSend);
            return Task.CompletedTask;
        }
    }
}
