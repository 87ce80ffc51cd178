using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using DravaRel.Models;
using DravaRel.Models.Entities.Cijfers;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;
using Prism.Navigation;
using ReactiveUI;

namespace DravaRel.ViewModels
{
    /// <summary>
    /// Result statistics for a toets. For the first attempt it counts onvoldoendes. For a
    /// herkansing it counts how many deelnemers scored higher or lower than on the previous
    /// attempt.
    /// </summary>
    public class ToetsDetailResultatenViewModel : ViewModelBase, IChildViewModel
    {
        public ToetsDetailResultatenViewModel(IModel model, IServices services)
            : base(model, services)
        {
            // A Volgnummer of 1 or null means the original toets. This only fires after Toets is
            // set, not for the initial null.
            this.WhenValueChanged(vm => vm.Toets, notifyOnInitialValue: false)
                .Where(t => t.Volgnummer == 1 || !t.Volgnummer.HasValue)
                .GetAantalOnvoldoendes()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(onvoldoendes => Onvoldoendes = onvoldoendes).Subscribe()
                .DisposeWith(Subscriptions);

            // Only herkansingen are compared. Switch drops the statistics of a previously shown
            // toets.
            this.WhenValueChanged(vm => vm.Toets, notifyOnInitialValue: false)
                .Where(t => t.Volgnummer > 1)
                .Select(ObserveStatistics)
                .Switch()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(result =>
                {
                    Hoger = result.hoger;
                    Lager = result.lager;
                }).Subscribe()
                .DisposeWith(Subscriptions);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Models.Entities.Cijfers.Toets _toets;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _onvoldoendes;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _hoger;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _lager;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isBusy;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _title;

        public Models.Entities.Cijfers.Toets Toets
        {
            get => _toets;
            private set
            {
                if (Equals(_toets, value)) return;
                _toets = value;
                OnPropertyChanged("ShowChanges");
                OnPropertyChanged("Toets");
            }
        }

        public int Onvoldoendes
        {
            get => _onvoldoendes;
            private set
            {
                if (_onvoldoendes == value) return;
                _onvoldoendes = value;
                OnPropertyChanged("Onvoldoendes");
            }
        }

        public int Hoger
        {
            get => _hoger;
            private set
            {
                if (_hoger == value) return;
                _hoger = value;
                OnPropertyChanged("Hoger");
            }
        }

        public int Lager
        {
            get => _lager;
            private set
            {
                if (_lager == value) return;
                _lager = value;
                OnPropertyChanged("Lager");
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            private set
            {
                if (_isBusy == value) return;
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// False when Toets or its Volgnummer is null, because a lifted comparison with null is
        /// false.
        /// </summary>
        public bool ShowChanges => Toets?.Volgnummer > 1;

        public string Title
        {
            get => _title;
            private set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal)) return;
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public override IObservable<Unit> Initialize(INavigationParameters parameters) =>
            ((IChildViewModel) this).Initialize(parameters);

        IObservable<Unit> IChildViewModel.Initialize(INavigationParameters parameters)
        {
            if (parameters.TryGetValue("toets", out Models.Entities.Cijfers.Toets toets))
            {
                Toets = toets;
                Title = AppResources.TestLabel;

                // Only herkansingen need deelnemers and related toetsen for the comparison.
                if (ShowChanges)
                    return Model.Toetsen.ExtendToetsWithDeelnemers(Toets).Merge(Model.Toetsen.ExtendToetsWithHerkansingen(Toets));
            }

            return Observable.Return(Unit.Default);
        }

        /// <summary>
        /// Emits (lager, hoger) counts. Nothing is emitted until both the previous attempt
        /// (Volgnummer - 1) and the current one appear among the herkansingen.
        /// </summary>
        internal static IObservable<(int lager, int hoger)> ObserveStatistics(Models.Entities.Cijfers.Toets toets)
        {
            IObservable<IChangeSet<ToetsDeelnemer, int>> deelnemers = toets.Deelnemers.ToObservableChangeSet(x => x.GetHashCode());
            IObservable<IChangeSet<GerelateerdeToets, int>> herkansingen = toets.Herkansingen.ToObservableChangeSet(x => x.GetHashCode());

            IObservable<GerelateerdeToets> vorigeHerkansing = herkansingen
                .FilterTakeFirst(h => h.Volgnummer == toets.Volgnummer - 1);
            IObservable<GerelateerdeToets> huidigeHerkansing = herkansingen
                .FilterTakeFirst(h => h.Volgnummer == toets.Volgnummer);

            IObservable<Func<Cijfer, bool>> isForVorigeOrHuidigeToets = vorigeHerkansing.Zip(huidigeHerkansing, 
                (vorige, huidige) => (Func<Cijfer, bool>) (cijfer => cijfer.IsFor(vorige) || cijfer.IsFor(huidige)));

            // Any change to a relevant cijfer emits a synthetic Refresh, so ToCollection re-emits
            // the deelnemers and the counts are recomputed.
            IObservable<ChangeSet<ToetsDeelnemer, int>> observableDeelnemers = deelnemers.MergeMany(deelnemer => deelnemer.Beoordelingen
                .ToObservableChangeSet(x => x.GetHashCode())
                .Filter(isForVorigeOrHuidigeToets)
                .AutoRefresh(c => c.CijferGetal)
                .AutoRefresh(c => c.TeltMee)
                .AutoRefresh(c => c.IsVrijstelling)
                .AutoRefresh(c => c.MoetInhalen))
                .Select(_ => new ChangeSet<ToetsDeelnemer, int>(new[]
                {
                    // the collection has changed since the beoordelingen has changed (somehow)
                    new Change<ToetsDeelnemer, int>(ChangeReason.Refresh, 0, null)
                }));

            return deelnemers.Merge<IChangeSet<ToetsDeelnemer, int>>(observableDeelnemers)
                .ToCollection()
                .ObserveOn(RxApp.MainThreadScheduler)
                .CombineLatest(huidigeHerkansing, vorigeHerkansing,
                    (deelnemers, huidige, vorige) =>
                    {
                        // Example: one deelnemer went up, one went down, and one has no comparable
                        // cijfers. This gives lager 1, hoger 1.
                        var diffs = deelnemers.Select(deelnemer => GetDifference(deelnemer, huidige, vorige)).ToList();
                        return (lager: diffs.Count(x => x == -1), hoger: diffs.Count(x => x == 1));
                    });
        }

        /// <summary>
        /// Uses the first beoordeling found for each attempt.
        /// </summary>
        internal static int GetDifference(ToetsDeelnemer deelnemer, GerelateerdeToets huidigeToets, GerelateerdeToets gerelateerdeToets)
        {
            var vorige = deelnemer.Beoordelingen.FirstOrDefault(x => x.IsFor(gerelateerdeToets));
            var huidige = deelnemer.Beoordelingen.FirstOrDefault(x => x.IsFor(huidigeToets));

            return CompareCijfers(vorige, huidige);
        }

        /// <summary>
        /// Positive when huidige is higher, negative when lower. It is 0 when either side is not
        /// comparable.
        /// </summary>
        internal static int CompareCijfers(Cijfer vorige, Cijfer huidige) =>
            IsComparable(vorige) && IsComparable(huidige)
                ? huidige.CijferGetal.Value.CompareTo(vorige.CijferGetal.Value)
                : 0;

        /// <summary>
        /// A cijfer is only comparable when it has a number, counts, is not a vrijstelling and is
        /// not marked as moet inhalen.
        /// </summary>
        internal static bool IsComparable(Cijfer cijfer) =>
            cijfer != null && cijfer.CijferGetal.HasValue && cijfer.TeltMee && !cijfer.IsVrijstelling && !cijfer.MoetInhalen;
    }
}
