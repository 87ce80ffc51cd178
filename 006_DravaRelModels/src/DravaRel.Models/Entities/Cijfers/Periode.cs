/*
 * Holds a Periode with Code, Omschrijving, Volgnummer, links, StudieId and a date range, plus a
 * collection of Kolom objects. Begin and Einde have no fields of their own: they read and write
 * the Begin and End of the Period object, which starts with both set to DateTime.MinValue. Setters
 * are internal and skip unchanged values, and Clone copies through the copy constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using DynamicData.Binding;
using DravaRel.Models.Repos.Links;
using DravaRel.Utils;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Cijfers
{
    public class Periode : EntityBase
    {
        #region Properties

        #region Private

        /// <summary>
        /// Public despite its region, and created once per instance. Begin and Einde write into it,
        /// so until both are set from JSON the range runs from DateTime.MinValue to
        /// DateTime.MinValue. Writing Period.Begin or Period.End directly bypasses those setters
        /// and raises no change event.
        /// </summary>
        [JsonIgnore]
        public Period Period { get; } = new Period(DateTime.MinValue, DateTime.MinValue);

        /// <summary>
        /// An ObservableCollectionExtended from DynamicData. Kolommen exposes it read-only through
        /// a fresh wrapper on each read.
        /// </summary>
        [ExternalData]
        internal ObservableCollectionExtended<Kolom> KolommenInternal { get; } = new ObservableCollectionExtended<Kolom>();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string code;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string omschrijving;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int volgnummer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CijferPeriodeLinks links;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int studieId;

        #endregion

        #region Public

        [JsonIgnore]
        public ReadOnlyObservableCollection<Kolom> Kolommen
        {
            get => new ReadOnlyObservableCollection<Kolom>(KolommenInternal);
        }

        [JsonProperty(PropertyName = "code")]
        public string Code
        {
            get => code;
            internal set
            {
                if (string.Equals(code, value, StringComparison.Ordinal)) return;
                code = value;
                OnPropertyChanged(nameof(Code));
            }
        }

        [JsonProperty(PropertyName = "omschrijving")]
        public string Omschrijving
        {
            get => omschrijving;
            internal set
            {
                if (string.Equals(omschrijving, value, StringComparison.Ordinal)) return;
                omschrijving = value;
                OnPropertyChanged(nameof(Omschrijving));
            }
        }

        [JsonProperty(PropertyName = "volgnummer")]
        public int Volgnummer
        {
            get => volgnummer;
            internal set
            {
                if (volgnummer == value) return;
                volgnummer = value;
                OnPropertyChanged(nameof(Volgnummer));
            }
        }

        [JsonProperty(PropertyName = "links")]
        internal CijferPeriodeLinks Links
        {
            get => links;
            set
            {
                if (Equals(links, value)) return;
                links = value;
                OnPropertyChanged(nameof(Links));
            }
        }

        [JsonProperty(PropertyName = "begin")]
        internal DateTime Begin
        {
            get => Period.Begin;
            set
            {
                // Compares against the date currently held in Period. Assigning DateTime.MinValue
                // to a new instance is therefore a no-op and raises nothing.
                if (Equals(Begin, value)) return;
                Period.Begin = value;
                OnPropertyChanged(nameof(Begin));
            }
        }

        [JsonProperty(PropertyName = "einde")]
        internal DateTime Einde
        {
            get => Period.End;
            set
            {
                // Works like Begin but on Period.End. Begin and Einde are set independently, so an
                // Einde before Begin is stored as given.
                if (Equals(Einde, value)) return;
                Period.End = value;
                OnPropertyChanged(nameof(Einde));
            }
        }

        [JsonProperty(PropertyName = "studieId")]
        internal int StudieId
        {
            get => studieId;
            set
            {
                if (studieId == value) return;
                studieId = value;
                OnPropertyChanged(nameof(StudieId));
            }
        }

        #endregion

        #endregion

        #region Constructors

        internal Periode()
        {
        }

        protected Periode(Periode source)
        {
            // CopyProperties copies source's state, including what it reaches of Period, onto the
            // new instance.
            source.CopyProperties(this, true);
        }

        #endregion

        #region Cloning

        public override object Clone()
        {
            return new Periode(this);
        }
        #endregion
    }
}
