/*
 * Specialises ToetsDeelnemer so that its grades come from its own "beoordelingen" collection.
 * Beoordelingen is overridden to wrap that collection read-only. UpdateBeoordelingen is overridden
 * to pass that same collection, together with the inherited Studie, to
 * UpdateGerelateerdeBeoordelingen.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Cijfers
{
    public class GerelateerdeToetsDeelnemer : ToetsDeelnemer
    {
        #region Properties

        #region Private

        /// <summary>
        /// Deserialized from "beoordelingen". The overridden Beoordelingen and UpdateBeoordelingen
        /// both work on this one collection.
        /// </summary>
        [JsonProperty("beoordelingen")]
        internal ObservableCollection<Cijfer> GerelateerdeBeoordelingenInternal { get; } =
            new ObservableCollection<Cijfer>();

        #endregion

        #region Public

        [JsonIgnore]
        public override ReadOnlyObservableCollection<Cijfer> Beoordelingen
        {
            // A new wrapper is built on every read, so listeners must subscribe to the instance
            // they keep.
            get => new ReadOnlyObservableCollection<Cijfer>(GerelateerdeBeoordelingenInternal);
        }

        #endregion

        #endregion

        #region Constructors

        internal GerelateerdeToetsDeelnemer()
        {
        }

        protected GerelateerdeToetsDeelnemer(GerelateerdeToetsDeelnemer source)
        {
            source.CopyProperties(this, true);
        }

        #endregion

        #region Cloning

        public override object Clone()
        {
            return new GerelateerdeToetsDeelnemer(this);
        }

        #endregion

        #region Methods

        #region Internal

        /// <summary>
        /// Returns whatever UpdateGerelateerdeBeoordelingen returns for the given toets, new grade
        /// and computed grades.
        /// </summary>
        internal override Unit UpdateBeoordelingen(Toets toets, Cijfer newCijfer, IEnumerable<Cijfer> berekendeCijfers)
        {
            return UpdateGerelateerdeBeoordelingen(toets, Studie, GerelateerdeBeoordelingenInternal, newCijfer,
                berekendeCijfers);
        }

        #endregion

        #endregion
    }
}
