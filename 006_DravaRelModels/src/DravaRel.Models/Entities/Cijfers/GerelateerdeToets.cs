/*
 * Holds a GerelateerdeToets with a nullable Volgnummer, a DeelcijferOptie, an AfnameOp date and
 * links. It also keeps a list of GerelateerdeKoppeling read from JSON under "koppelingen", and a
 * separate list of Koppeling objects that JSON never touches. Every setter is internal and returns
 * early when the value is unchanged, so PropertyChanged fires only on a real change. The public
 * collection properties expose the internal lists read-only, and Clone copies through the
 * protected copy constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reactive;
using DravaRel.Models.Repos.Links;
using DravaRel.Utils;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Cijfers
{
    public class GerelateerdeToets : EntityBase
    {
        #region Properties

        #region Private

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int? volgnummer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private KolomDeelcijferOptie deelcijferOptie;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? afnameOp;

        /// <summary>
        /// The property is get-only with an initializer, so deserialization fills this existing
        /// collection under "koppelingen". Code outside the assembly reaches it only through
        /// GerelateerdeKoppelingen.
        /// </summary>
        [JsonProperty(PropertyName = "koppelingen")]
        internal ObservableCollection<GerelateerdeKoppeling> GerelateerdeKoppelingenInternal { get; } =
            new ObservableCollection<GerelateerdeKoppeling>();

        /// <summary>
        /// JsonIgnore keeps this list out of serialization in both directions, so it is filled only
        /// from code.
        /// </summary>
        [JsonIgnore]
        [ExternalData]
        internal ObservableCollection<Koppeling> KoppelingenInternal { get; } = new ObservableCollection<Koppeling>();

        /// <summary>
        /// Starts as an empty ToetsLinks, so Links is non-null until something assigns null to it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ToetsLinks links = new ToetsLinks();

        #endregion

        #region Public

        [JsonProperty(PropertyName = "volgnummer")]
        public int? Volgnummer
        {
            get => volgnummer;
            internal set
            {
                // Equals on the boxed nullable values treats two nulls as equal, so assigning null
                // over null raises nothing.
                if (Equals(Volgnummer, value)) return;
                volgnummer = value;
                OnPropertyChanged(nameof(Volgnummer));
            }
        }

        /// <summary>
        /// Ignored by JSON, so a deserialized instance keeps its default DeelcijferOptie until
        /// internal code sets it.
        /// </summary>
        [JsonIgnore]
        [ExternalData]
        public KolomDeelcijferOptie DeelcijferOptie
        {
            get => deelcijferOptie;
            internal set
            {
                if (deelcijferOptie == value) return;
                deelcijferOptie = value;
                OnPropertyChanged(nameof(DeelcijferOptie));
            }
        }

        [JsonProperty(PropertyName = "afnameOp")]
        public DateTime? AfnameOp
        {
            get => afnameOp;
            internal set
            {
                if (Equals(AfnameOp, value)) return;
                afnameOp = value;
                OnPropertyChanged(nameof(AfnameOp));
            }
        }

        [JsonIgnore]
        public ReadOnlyObservableCollection<GerelateerdeKoppeling> GerelateerdeKoppelingen
        {
            // Each read builds a new read-only wrapper over the same internal collection. Changes
            // to the internal collection show through, but two reads never return the same
            // instance.
            get => new ReadOnlyObservableCollection<GerelateerdeKoppeling>(GerelateerdeKoppelingenInternal);
        }

        [JsonIgnore]
        public ReadOnlyObservableCollection<Koppeling> Koppelingen
        {
            get => new ReadOnlyObservableCollection<Koppeling>(KoppelingenInternal);
        }

        [JsonProperty(PropertyName = "links")]
        internal ToetsLinks Links
        {
            get => links;
            set
            {
                if (Equals(links, value)) return;
                links = value;
                OnPropertyChanged(nameof(Links));
            }
        }

        #endregion

        #endregion

        #region Constructors

        internal GerelateerdeToets()
        {
        }

        /// <summary>
        /// CopyProperties copies source's state onto the new instance. Clone relies on this
        /// constructor.
        /// </summary>
        protected GerelateerdeToets(GerelateerdeToets source) : this()
        {
            source.CopyProperties(this, true);
        }

        #endregion

        #region Cloning

        public override object Clone()
        {
            return new GerelateerdeToets(this);
        }

        #endregion
    }
}
