/*
 * Joins a Studievak to a Kolom and carries the IsNietHerkansbaar flag, along with a separate
 * collection of Periode objects that JSON ignores. Periode is not stored here but read from Kolom,
 * so the Kolom setter raises it too. Setters are internal and skip unchanged values, and Clone
 * copies through the copy constructor.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Cijfers
{
    public class Koppeling : EntityBase
    {
        #region Properties

        #region Private

        [JsonIgnore]
        [ExternalData]
        internal ObservableCollection<Periode> PeriodenInternal { get; } = new ObservableCollection<Periode>();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Studievak studievak;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Kolom kolom;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isNietHerkansbaar;

        #endregion

        #region Public

        [JsonProperty("studievak")]
        public Studievak Studievak
        {
            get => studievak;
            internal set
            {
                if (Equals(studievak, value)) return;
                studievak = value;
                OnPropertyChanged(nameof(Studievak));
            }
        }

        [JsonProperty("kolom")]
        public Kolom Kolom
        {
            get => kolom;
            internal set
            {
                if (Equals(kolom, value)) return;
                kolom = value;
                OnPropertyChanged(nameof(Periode));
                OnPropertyChanged(nameof(Kolom));
            }
        }

        [JsonIgnore]
        public Periode Periode
        {
            // Null when Kolom is null. The value belongs to the linked Kolom, so changing Periode
            // on that Kolom itself raises nothing on this object.
            get => Kolom?.Periode;
        }

        [JsonIgnore]
        public ReadOnlyObservableCollection<Periode> Perioden
        {
            // Each read wraps PeriodenInternal anew. This list is separate from Periode, and
            // nothing here keeps the two in step.
            get => new ReadOnlyObservableCollection<Periode>(PeriodenInternal);
        }

        /// <summary>
        /// JsonProperty without a name on an internal property, so it is serialized under the name
        /// the serializer derives from the member.
        /// </summary>
        [JsonProperty]
        internal bool IsNietHerkansbaar
        {
            get => isNietHerkansbaar;
            set
            {
                if (isNietHerkansbaar == value) return;
                isNietHerkansbaar = value;
                OnPropertyChanged(nameof(IsNietHerkansbaar));
            }
        }

        #endregion

        #endregion

        #region Constructors

        internal Koppeling()
        {
        }

        protected Koppeling(Koppeling source)
        {
            source.CopyProperties(this, true);
        }

        #endregion

        #region Cloning

        public override object Clone()
        {
            return new Koppeling(this);
        }

        #endregion
    }
}
