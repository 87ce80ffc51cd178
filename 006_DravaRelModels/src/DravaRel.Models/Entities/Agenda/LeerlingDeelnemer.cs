/*
 * Extends a Leerling with what an agenda item records about that pupil: online participation, the
 * verantwoordingen registered for this item, and those from other appointments. The constructor
 * wires DynamicData change streams over the two internal collections. Through them, a filtered
 * view without presence entries and the IsPresent and PresentInOtherLesson flags follow every add,
 * remove or clear. Public members expose read-only views and queries over the same collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using DynamicData.Binding;
using Newtonsoft.Json;
using System.Linq;
using DynamicData;
using DravaRel.Models.Entities.Agenda.Verantwoordingen;
using DravaRel.Models.Entities.Personen;

namespace DravaRel.Models.Entities.Agenda {
    public class LeerlingDeelnemer : Leerling {
        [JsonProperty(PropertyName = "isOnlineDeelname")]
        public bool IsOnlineDeelname {
            get => isOnlineDeelname;
            private set {
                if (isOnlineDeelname == value) return;
                isOnlineDeelname = value;
                OnPropertyChanged(nameof(IsOnlineDeelname));
            }
        }
        private bool isOnlineDeelname;
        
        [ExternalData]
        internal ObservableCollection<Verantwoording> VerantwoordingenInternal { get; } = new ObservableCollection<Verantwoording>();
        
        [JsonIgnore]
        public ReadOnlyObservableCollection<Verantwoording> Verantwoordingen => new ReadOnlyObservableCollection<Verantwoording>(VerantwoordingenInternal);

        [ExternalData]
        internal ObservableCollection<Verantwoording> AndereAfspraakVerantwoordingenInternal { get; } = new ObservableCollection<Verantwoording>();

        [JsonIgnore]
        public ReadOnlyObservableCollection<Verantwoording> AndereAfspraakVerantwoordingen => new ReadOnlyObservableCollection<Verantwoording>(AndereAfspraakVerantwoordingenInternal);

        [JsonIgnore]
        public ReadOnlyObservableCollection<Verantwoording> VerantwoordingenExPresentie { get; }

        [ExternalData]
        public bool IsPresent {
            get => isPresent;
            private set {
                if (isPresent == value) return;
                isPresent = value;
                OnPropertyChanged(nameof(IsPresent));
            }
        }
        private bool isPresent;

        /// <summary>
        /// Counts Present entries too, so a pupil who is only marked present still reports true.
        /// </summary>
        public bool HasAReden => VerantwoordingenInternal.Any();

        [JsonIgnore]
        public SelectionType CurrentSelectionType => Reden.DetermineSelectionType(VerantwoordingenInternal.Select(v => v.Reden));
        
        [ExternalData]
        public bool PresentInOtherLesson {
            get => presentInOtherLesson;
            private set {
                if (presentInOtherLesson == value) return;
                presentInOtherLesson = value;
                OnPropertyChanged(nameof(PresentInOtherLesson));
            }
        }
        private bool presentInOtherLesson;

        public static IComparer<LeerlingDeelnemer> DefaultSort => SortExpressionComparer<LeerlingDeelnemer>.Ascending(d => d.Achternaam).ThenByAscending(d => d.Roepnaam);

        internal LeerlingDeelnemer() {
            VerantwoordingenInternal.ToObservableChangeSet()
                                    .Filter(v => v.Reden.Type != RedenType.Present)
                                    .Bind(out var internalVerantwoordingen)
                                    .Subscribe();

            VerantwoordingenExPresentie = internalVerantwoordingen;
            
            // Recomputes the flag from the whole collection on each change set rather than from
            // the change itself, so removing one of two Present entries keeps it true.
            VerantwoordingenInternal.ToObservableChangeSet()
                                    .Do(_ => IsPresent = VerantwoordingenInternal.Any(v => v.Reden.Type == RedenType.Present))
                                    .Subscribe();

            AndereAfspraakVerantwoordingenInternal.ToObservableChangeSet()
                                                  .Do(_ => PresentInOtherLesson = AndereAfspraakVerantwoordingenInternal.Any(v => v.Reden.Type == RedenType.Present))
                                                  .Subscribe();
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the change streams exist before
        /// CopyProperties fills the new instance.
        /// </summary>
        internal LeerlingDeelnemer(LeerlingDeelnemer source) : this() {
            source.CopyProperties(this);
        }

        public bool HasSpecificReden(Reden reden) => VerantwoordingenInternal.Select(v => v.Reden).Any(reden.Equals);

        public IEnumerable<Verantwoording> VerantwoordingenExcept(IEnumerable<Reden> redenen) {
            // Lazy: it is evaluated on enumeration against the collection's contents at that
            // moment, and redenen is enumerated again for every verantwoording.
            return VerantwoordingenInternal.Where(verantwoording => redenen.Any(verantwoording.Reden.Equals) == false);
        }
        
        public void RemoveParallelRegistrations() {
            // The Clear goes through the same change stream, so PresentInOtherLesson drops to
            // false afterwards. When the flag is already false, the other-appointment entries are
            // left in place.
            if (PresentInOtherLesson) AndereAfspraakVerantwoordingenInternal.Clear();
        }

        public override object Clone() {
            return new LeerlingDeelnemer(this);
        }

        public override string ToString() {
            return "LeerlingDeelnemer: " + ComposedName;
        }
    }
}
