/*
 * Holds the verantwoordingen of one leerling for one afspraak, keyed by PersoonId and AfspraakId,
 * plus a link table. Items exposes the JSON-filled ItemsInternal list as read-only. CompareTo and
 * GetHashCode are built from the two ids and the base class values, so sets for the same person
 * and afspraak sort together.
 */
using DravaRel.Utils.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace DravaRel.Models.Entities.Agenda.Verantwoordingen
{
    public class Verantwoordingen : EntityBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<string, Link> bqe;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int bqf;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int bqg;

        #region Constructors
        internal Verantwoordingen()
        {
            // Every other constructor chains here, so Id starts at 0 before any copy or id
            // assignment.
            Id = 0;
        }

        internal Verantwoordingen(Verantwoordingen source) : this()
        {
            source.CopyProperties(this, true);
        }

        internal Verantwoordingen(Afspraak afspraak, LeerlingDeelnemer deelnemer) : this()
        {
            // Takes only the two ids; the afspraak and deelnemer objects are not kept.
            AfspraakId = afspraak.Id;
            PersoonId = deelnemer.Id;
        }
        #endregion

        [JsonProperty(PropertyName = "verantwoordingen")]
        internal ObservableCollection<Verantwoording> ItemsInternal
        {
            get;
        } = new ObservableCollection<Verantwoording>();

        /// <summary>
        /// Returns a new read-only wrapper over the same list on each access, so callers cannot add
        /// or remove items.
        /// </summary>
        public ReadOnlyCollection<Verantwoording> Items => new ReadOnlyCollection<Verantwoording>(ItemsInternal);


        [JsonProperty(PropertyName = "links")]
        public Dictionary<string, Link> Links
        {
            get => bqe;
            internal set
            {
                if (Equals(Links, value))
                    return;

                bqe = value;
                OnPropertyChanged(nameof(Links));
            }
        }


        [JsonProperty(PropertyName = "persoonId")]
        internal int PersoonId
        {
            get => bqf;
            set
            {
                if (bqf == value) return;
                bqf = value;
                OnPropertyChanged(nameof(PersoonId));
            }
        }


        [JsonProperty(PropertyName = "afspraakId")]
        internal int AfspraakId
        {
            get => bqg;
            set
            {
                if (bqg == value) return;
                bqg = value;
                OnPropertyChanged(nameof(AfspraakId));
            }
        }

        public override object Clone()
        {
            return new Verantwoordingen(this);
        }

        public override string ToString()
        {
            return "Verantwoordingen: " +
                   $"A={AfspraakId} " +
                   $"P={PersoonId}, " +
                   $"{string.Join(";", ItemsInternal)}";
        }

        public override int CompareTo(object obj)
        {
            // Orders by PersoonId, then AfspraakId, then the base comparison. For example, P=3
            // comes before P=5, and with equal P, A=7 comes before A=10. Any null or
            // non-Verantwoordingen argument gives -1.
            if (obj is Verantwoordingen other && obj != null)
            {
                int result = PersoonId.CompareTo(other.PersoonId);

                if (result == 0) result = AfspraakId.CompareTo(other.AfspraakId);

                if (result == 0) result = base.CompareTo(obj);

                return result;
            }

            return -1;
        }

        public override int GetHashCode()
        {
            // Multiplication binds tighter than ^, so the two scaled ids and the base hash are
            // XORed. In the default unchecked context, the products wrap on overflow.
            return PersoonId * HashPrime ^ AfspraakId * HashPrime ^ base.GetHashCode();
        }
    }
}
