using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DynamicData;
using DynamicData.Binding;
using DravaRel.Models;
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Cijfers;
using DravaRel.Models.Extensions;
using DravaRel.Utils;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;
using DravaRel.ViewModels.ViewModels.Toetsen;
using Prism.Navigation;
using ReactiveUI;
using Xamarin.Forms.Internals;

namespace DravaRel.ViewModels
{
    public class ToetsKoppelenStudieViewModel : ViewModelBase
    {
        private Toets toets;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Koppeling koppeling;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ReadOnlyObservableCollection<KolomGroep> kolommen;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Periode selectedPeriode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isBusy;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isForSingleStudie;

        public ToetsKoppelenStudieViewModel(IModel model, IServices services) : base(model, services) { }

        public Koppeling Koppeling
        {
            get => koppeling;
            internal set
            {
                if (Equals(koppeling, value)) return;

                this.koppeling = value;
                // Raised so that bindings read OpslaanCommand again after a value it depends on
                // has changed.
                OnPropertyChanged(nameof(OpslaanCommand));
                OnPropertyChanged();
            }
        }

        public ReadOnlyObservableCollection<KolomGroep> Kolommen
        {
            get => kolommen;
            internal set
            {
                if (Equals(Kolommen, value)) return;

                this.kolommen = value;
                OnPropertyChanged(nameof(OpslaanCommand));
                OnPropertyChanged(nameof(ShowNoKolommenText));
                OnPropertyChanged();
            }
        }

        public Periode SelectedPeriode
        {
            get => selectedPeriode;
            set
            {
                if (Equals(this.selectedPeriode, value)) return;

                this.selectedPeriode = value;
                OnPropertyChanged(nameof(OpslaanCommand));
                OnPropertyChanged();
            }
        }

        public ICommand OpslaanCommand => Commands.GetLogCommand(() => Opslaan());

        public ICommand KolomSelectedCommand => Commands.GetLogCommand<KolomViewModel>((kolom) => OnKolomSelected(kolom));

        public ICommand ModalBackCommand => Commands.GetLogCommand(() => this.Services.UI.NavigationService.GoBackAsync());

        public bool IsBusy
        {
            get => this.isBusy;
            private set
            {
                if (this.isBusy == value) return;

                this.isBusy = value;
                OnPropertyChanged(nameof(ShowNoKolommenText));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Before Initialize, Kolommen is null, so this returns false rather than true.
        /// </summary>
        public bool ShowNoKolommenText => this.Kolommen?.Count == 0 && !this.IsBusy;

        public bool IsForSingleStudie
        {
            get => this.isForSingleStudie;
            internal set
            {
                if (this.isForSingleStudie == value) return;

                this.isForSingleStudie = value;
                OnPropertyChanged(nameof(OpslaanCommand));
                OnPropertyChanged();
            }
        }

        public override IObservable<Unit> Initialize(INavigationParameters parameters)
        {
            parameters.TryGetValue("toets", out Toets toets);
            parameters.TryGetValue("koppeling", out Koppeling koppeling);

            // Without both parameters nothing is set up, and Kolommen stays null.
            if (toets == null || koppeling == null)
            {
                return Observable.Return(Unit.Default);
            }

            this.toets = toets;
            Koppeling = koppeling;

            // Recomputed on every change to Studies, so NavigateBack uses the current count.
            this.toets.Studies.Connect()
                      .ObserveOn(RxApp.MainThreadScheduler)
                      .Subscribe(_ => IsForSingleStudie = this.toets.Studies.Count == 1)
                      .DisposeWith(Subscriptions);

            // The Do step starts loading the kolommen of each newly chosen periode and keeps
            // IsBusy true until that load ends. Switch drops the kolommen of the previous periode.
            // Only Artikel kolommen without GeenToetskolom are kept, and the koppeling's current
            // kolom starts selected. Groups are sorted with false before true, so kolommen without
            // beoordelingen come first.
            this.WhenValueChanged(model => model.SelectedPeriode)
                .Where(periode => periode != null)
                .Do(periode =>
                {
                    IsBusy = true;
                    this.Model.Toetsen.ExtendPeriodeWithKolommen(this.Koppeling.Studievak, periode)
                        .Finally(() => IsBusy = false)
                        .SubscribeDefaultOnError(this.Services);
                })
                .Select(periode => periode.Kolommen.ToObservableChangeSet(x => x.GetHashCode()))
                .Switch()
                .Filter(kolom => kolom.Type == KolomType.Artikel)
                .Filter(kolom => !kolom.Opties.Contains(KolomOpties.GeenToetskolom))
                .Transform(kolom => new KolomViewModel(kolom, this.Koppeling.Kolom == kolom))
                .GroupOnProperty(g => g.Kolom.HasBeoordelingen)
                .Transform(KolomGroep.FromGroup)
                .Sort(SortExpressionComparer<KolomGroep>.Ascending(kg => kg.HasBeoordelingen))
                .Bind(out var obsColl)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Subscriptions);

            // Bind assigns obsColl while the pipeline above is being built, so it is ready here.
            this.Kolommen = obsColl;

            // Throttling makes a burst of count changes within 100 ms raise ShowNoKolommenText
            // only once.
            this.Kolommen.WhenValueChanged(ko => ko.Count)
                .Throttle(TimeSpan.FromMilliseconds(100))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => RaisePropertyChanged(() => ShowNoKolommenText))
                .DisposeWith(this.Subscriptions);

            // SelectedPeriode is set only after the perioden are loaded, and setting it starts the
            // kolommen pipeline. A periode already on the koppeling wins over the suggested one.
            return this.Model.Toetsen.ExtendKoppelingWithPerioden(this.Koppeling)
                .FinallyOnMainThread(() =>
                {
                    this.SelectedPeriode = this.Koppeling.Periode ??
                                            GetSuggestedPeriode(this.toets, this.Koppeling.Perioden);
                });
        }

        /// <summary>
        /// Returns null when AfnameOp falls in no periode. For example, if the date lies within the
        /// perioden with Volgnummer 3 and 1, Volgnummer 1 is returned.
        /// </summary>
        internal static Periode GetSuggestedPeriode(Toets toets, IEnumerable<Periode> perioden)
        {
            // Get the period in which the toets fits and sort them by ascending (so take the most early period of the correct ones)
            return perioden.Where(p => toets.AfnameOp.FallsWithin(p.Period)).OrderBy(p => p.Volgnummer).FirstOrDefault();
        }

        /// <summary>
        /// Each selected kolom gets its own update, followed by a navigation back, whether that
        /// update failed or completed. When no kolom is selected, the result completes without
        /// saving or navigating.
        /// </summary>
        internal IObservable<Unit> Opslaan()
        {
            // First, select the amount of kolommen in a flat structure, after that transform the IEnumerable into an Observable
            // Second is Where since we only want selected kolommen
            // Select is to transform the list into an Observable, with an extra null check and so on
            // SelectMany merges the selected observable with the existing list of things.
            return Kolommen.SelectMany(group => group) // Transform into flat structure
                .ToObservable() // Now, transform the whole list into a observable sequence
                .Where(kvm => kvm.IsSelected) // Now filter the 'stream' to only get the selected ones
                .SelectMany(selected => Model.Toetsen.UpdateToetsKoppeling(toets, Koppeling, selected.Kolom, this.SelectedPeriode)
                    .ObserveOn(RxApp.MainThreadScheduler) // All calls below need to be on the main thread, since they are from Xamarin
                    .CatchDefaultOnError(this.Services) // Catch every error that was presented here
                    .OnErrorResumeNext(Observable.FromAsync(() => NavigateBack(), RxApp.MainThreadScheduler))); // Afterwards, navigate back..
        }

        /// <summary>
        /// With a single studie, the previous page gets the toets and is asked to refresh and
        /// navigate on. Otherwise it is told not to refresh.
        /// </summary>
        internal Task NavigateBack()
        {
            // Go back to a previous page
            var navparams = !this.IsForSingleStudie
                ? new NavigationParameters { { "refresh", false } }
                : new NavigationParameters { { "toets", toets }, { "refresh", true }, { "autoNavigate", true } };

            return Services.UI.NavigationService.GoBackAsync(navparams);
        }

        internal IObservable<Unit> OnKolomSelected(KolomViewModel kolomToSelect)
        {
            // Only show the warning if nessesary
            var warningDialog = Observable.FromAsync(() => this.Services.UI.DialogService.DisplayAlertAsync(
                () => AppResources.ToetsChangeKolomDialogTitle, // Title
                () => AppResources.ToetsChangeKolomDialogMessage, // Message
                () => AppResources.ToetsKoppelenLabel, // Positive answer
                () => AppResources.CancelLabel // Negative answer
            ));

            // The condition is evaluated when the result is subscribed, not when this line runs.
            var whenWarning = Observable.If(() => ShouldShowWarningWhenChangingKolom(kolomToSelect), warningDialog, Observable.Return(true));

            // A cancelled dialog yields false and is filtered out, so nothing is saved.
            return whenWarning.Where(change => change)
                .ObserveOn(RxApp.MainThreadScheduler)
                .SelectMany(_ =>
                {
                    // Exactly one kolom is selected before saving, so Opslaan stores only this
                    // one.
                    Kolommen.ForEach(group => group.ForEach(kolomViewModel => kolomViewModel.IsSelected = kolomViewModel == kolomToSelect));
                    return Opslaan();
                });
        }

        private bool ShouldShowWarningWhenChangingKolom(KolomViewModel kolomToSelect)
        {
            // Check if the current selected kolom has fields filled in with an 'default' cijfer.
            // Check we have already filled anything in, and that the studie of those beoordelingen are actually the same as the one we are linking to.
            var anyFilledInBeoordeling = toets.Deelnemers.Any(deelnemer =>
                deelnemer.HasVoorlopigeBeoordeling && deelnemer.Studie == Koppeling.Studievak.Studie);

            // Also check we did not just selected the same kolom again.
            var selectedAnotherKolom = kolomToSelect !=
                                       Kolommen.SelectMany(group => group)
                                           .FirstOrDefault(kvm => kvm.IsSelected);

            // This runs before the selection is changed, so the comparison is with the kolom that
            // was selected until now.
            return anyFilledInBeoordeling & selectedAnotherKolom;
        }
    }
}
