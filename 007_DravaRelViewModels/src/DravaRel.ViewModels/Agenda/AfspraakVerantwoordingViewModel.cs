/*
 * Wraps one agenda type entry as a selectable reason for accounting for an appointment, for
 * binding in a Xamarin.Forms view. The constructor takes the entry's reason from existing
 * verantwoordingen, or else the entry's active standard reason. It then derives the initial
 * selection, a lock for lessons held in parallel, and whether the item is active. Only IsSelected
 * raises PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Entities.Agenda.Verantwoordingen;
using DravaRel.Utils;
using PropertyChanged;
using Prism.Services;
using Xamarin.Forms;

namespace DravaRel.ViewModels
{
    public class SelectableReden : INotifyPropertyChanged
    {
        private bool isSelected;

        public SelectableReden(TypeEntry typeEntry, IEnumerable<Verantwoording> verantwoordingen,
            bool parallelAfspraakHasPresent)
        {
            // Null when the entry has no reason that is both standard and active, which also makes
            // the item inactive.
            StandaardReden = typeEntry.Redenen.FirstOrDefault(r => r.IsStandaard && r.IsActief);
            // Takes the reason of the first verantwoording whose reason type matches the entry.
            // When none matches, it falls back to StandaardReden, which may be null.
            Reden = verantwoordingen.Select(v => v.Reden).FirstOrDefault(r => r.Type == typeEntry.Type) ?? StandaardReden;
            // Runs after Reden is assigned because both helpers check its type.
            IsSelected = InitializeIsSelected(Reden, verantwoordingen, parallelAfspraakHasPresent);
            IsDisabledDueToPresentInParallelLesson = DisabledDueToPresentInParallelLesson(Reden, parallelAfspraakHasPresent);
            IsActive = typeEntry.IsActief && StandaardReden != null;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Reden Reden { get; set; }
        public Reden StandaardReden { get; }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected == value) return;
                isSelected = value;
                OnPropertyChanged();
                // Only deselecting resets Reden, while selecting keeps whatever reason was set
                // before.
                if (StandaardReden != null && !isSelected)
                {
                    // Always make sure a selected reden is present
                    Reden = StandaardReden;
                }
            }
        }
        public bool IsDisabledDueToPresentInParallelLesson { get; set; }
        public bool IsActive { get; set; }
        public bool IsEnabled => IsActive && !IsDisabledDueToPresentInParallelLesson;

        /// <summary>
        /// The null-conditional comparisons mean a null reden is never disabled.
        /// </summary>
        internal static bool DisabledDueToPresentInParallelLesson(Reden reden, bool parallelAfspraakHasPresent) => parallelAfspraakHasPresent && (reden?.Type == RedenType.ZelfAanwezig || reden?.Type == RedenType.Aanwezig);
        /// <summary>
        /// When the parallel appointment already has someone present, only ZelfAanwezig starts
        /// selected, whatever the verantwoordingen hold. Otherwise the item is selected when some
        /// verantwoording holds this same reden.
        /// </summary>
        private static bool InitializeIsSelected(Reden reden, IEnumerable<Verantwoording> verantwoordingen, bool parallelAfspraakHasPresent) => parallelAfspraakHasPresent ? reden?.Type == RedenType.ZelfAanwezig : verantwoordingen.Any(v => v.Reden == reden);

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
