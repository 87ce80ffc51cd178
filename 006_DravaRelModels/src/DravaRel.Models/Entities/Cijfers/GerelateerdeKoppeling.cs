using System.Diagnostics;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Cijfers
{
    /// <summary>
    ///     Een gerelateerde toets koppeling.
    ///     <para>Deze koppeling koppelt een kolom aan één studievak.</para>
    /// </summary>
    public class GerelateerdeKoppeling : EntityBase
    {
        /// <summary>
        ///     De constructor zonder bron.
        /// </summary>
        internal GerelateerdeKoppeling()
        {
        }

        /// <summary>
        ///     Maakt een nieuwe koppeling op basis van een bestaande.
        /// </summary>
        /// <param name="source">De bestaande koppeling.</param>
        protected GerelateerdeKoppeling(GerelateerdeKoppeling source)
        {
            // The base copy constructor is not called. All state, Id included if it is a property,
            // is expected to come through CopyProperties.
            source.CopyProperties( this, true );
        }

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private int? bfs;
        /// <summary>
        ///     Het kolom-id.
        /// </summary>
        [JsonProperty("kolomId")]
        internal int? KolomId
        {
            get => this.bfs;
            set {
                // This is the static object.Equals on boxed values, so it is null-safe. Two nulls
                // count as equal, but null and 0 do not. This matches the == check used by the
                // other setters.
                if ( int.Equals(this.KolomId, value) ) return;
                this.bfs = value;
                this.OnPropertyChanged( nameof( this.KolomId ) );
            }
        }

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private int bft;
        /// <summary>
        ///     Het id van de studievak.
        /// </summary>
        [JsonProperty("studievakId")]
        internal int StudievakId
        {
            get => this.bft;
            set {
                if ( this.bft == value ) return;
                this.bft = value;
                this.OnPropertyChanged( nameof( this.StudievakId ) );
            }
        }
        
        /// <summary>
        ///     Klonen van een gerelateerde koppeling.
        /// </summary>
        /// <returns>Nieuwe instantie.</returns>
        public override object Clone () => new GerelateerdeKoppeling(this);
    }
}
