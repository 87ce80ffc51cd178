using System;
using System.Diagnostics;
using System.Linq;
using Force.Crc32;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Cijfers
{
    /// <summary>
    /// A grade for one student in one column. Sorting is by KolomId first, then by the base
    /// comparison, and equality follows that same comparison.
    /// </summary>
    public class Cijfer : Resultaat
    {
        /// <summary>
        ///     De parameterloze constructor van een cijfer.
        /// </summary>
        internal Cijfer()
        {
        }

        /// <summary>
        ///     Maakt een nieuw <see cref="Cijfer" /> op basis van een bestaande.
        /// </summary>
        /// <param name="source">De bestaande met gevulde eigenschap-waardes.</param>
        protected internal Cijfer( Cijfer source ) : base( source )
        {
            // This runs after the base constructor, so for properties both steps set, the values
            // copied here are the final ones.
            source.CopyProperties( this, true );
        }

        /// <summary>
        /// The backing field is hidden from the debugger so that only the property shows. The same
        /// holds for the other fields in this file.
        /// </summary>
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private DateTime? bfk;
        /// <summary>
        ///     De datum waarop het cijfer is ingevoerd, of <see langword="null" /> als
        ///     deze nog niet is ingevoerd.
        /// </summary>
        [ JsonProperty ]
        public DateTime? IngevoerdOp
        {
            get => this.bfk;
            internal set {
                // Setting the same value again raises no PropertyChanged. This keeps bindings from
                // refreshing for nothing.
                if ( this.bfk == value ) return;
                this.bfk = value;
                this.OnPropertyChanged( nameof( this.IngevoerdOp ) );
            }
        }

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private bool bfl;
        /// <summary>
        ///     Geeft aan of het cijfer voldoende is.
        /// </summary>
        [JsonProperty]
        public bool IsVoldoende
        {
            get => this.bfl;
            internal set {
                if ( this.bfl == value ) return;
                this.bfl = value;
                this.OnPropertyChanged( nameof( this.IsVoldoende ) );
            }
        }

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private bool bfm;
        /// <summary>
        ///     Geeft aan of het cijfer geblokkeerd is.
        /// </summary>
        [JsonProperty]
        public bool IsGeblokkeerd
        {
            get => this.bfm;
            internal set {
                if ( this.bfm == value ) return;
                this.bfm = value;
                this.OnPropertyChanged( nameof( this.IsGeblokkeerd ) );
            }
        }

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private int? bfn;
        /// <summary>
        ///     Het id van de bijbehorende werkinformatie.
        /// </summary>
        [ JsonProperty ]
        internal int? WerkinformatieId
        {
            get => this.bfn;
            set {
                if ( this.bfn == value ) return;
                this.bfn = value;
                this.OnPropertyChanged( nameof( this.WerkinformatieId ) );
            }
        }
        
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private int bfo;
        /// <summary>
        ///     Het id van de kolom waar het cijfer bij hoort.
        /// </summary>
        [JsonProperty]
        internal int KolomId {
            get => this.bfo;
            set {
                if ( this.bfo == value ) return;
                this.bfo = value;
                this.OnPropertyChanged( nameof( this.KolomId ) );
            }
        }
        
        /// <summary>
        ///     Geeft aan dat dit resultaat is gemaakt voor de opgegeven kolom.
        /// </summary>
        /// <param name="kolom">De kolom die <see langword="this" /> zou kunnen zijn.</param>
        /// <returns>True als dit resultaat bij de opgegeven kolom hoort.</returns>
        public bool IsFor( Kolom kolom ) => kolom.Id == this.KolomId;

        /// <summary>
        ///     Geeft aan dat dit resultaat is behaald door dezelfde leerling als het opgegeven resultaat.
        /// </summary>
        /// <param name="resultaat">Het resultaat van de leerling.</param>
        /// <returns>True als dit resultaat bij dezelfde leerling hoort.</returns>
        public bool IsFor (Resultaat resultaat) => resultaat.LeerlingId == this.LeerlingId;

        /// <summary>
        ///     Geeft aan of het cijfer hoort bij de opgegeven gerelateerde toets.
        /// </summary>
        /// <param name="gerelateerdeToets">De mogelijk gerelateerde toets.</param>
        /// <returns>True als het cijfer bij de toets hoort.</returns>
        public bool IsFor( GerelateerdeToets gerelateerdeToets ) => 
            gerelateerdeToets.GerelateerdeKoppelingenInternal.Any( k => k.KolomId == KolomId );

        /// <summary>
        ///     Gebruik als <see cref="Resultaat"/>.
        /// </summary>
        /// <returns>Een resultaat dat hoort bij het cijfer.</returns>
        public Resultaat AsResultaat()
        {
            // The result is a plain Resultaat and not a Cijfer. Passing it to Cijfer.CompareTo
            // therefore gives -1 and never compares equal.
            var resultaat = new Resultaat();
            this.CopyProperties( resultaat, true );
            return resultaat;
        }

        /// <summary>
        ///     Klonen van het cijfer.
        /// </summary>
        /// <returns>Nieuwe instantie.</returns>
        public override object Clone () => new Cijfer( this );
        /// <inheritdoc />
        public override int CompareTo (object obj)
        {
            // Anything that is not a Cijfer, null included, sorts before this one. Because Equals
            // uses this method, such objects are never equal to it.
            if ( !( obj is Cijfer other ) || obj == null )
                return -1;
            // Comparing the column first keeps sorted grades grouped per column.
            var compareResult = KolomId.CompareTo( other.KolomId );
            if ( compareResult == 0 )
                compareResult = base.CompareTo( other );
            return compareResult;
        }

        /// <inheritdoc />
        public override bool Equals (object obj) => CompareTo(obj) == 0;

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // A CRC-32 is chained over the 4-byte forms of KolomId, LeerlingId and the runtime
            // type's hash code. Type hash codes can differ between runs, so this value should not
            // be stored.
            uint baseValue = Crc32Algorithm.Compute( BitConverter.GetBytes( KolomId ) );
            baseValue = Crc32Algorithm.Append( baseValue, BitConverter.GetBytes( LeerlingId ) );
            baseValue = Crc32Algorithm.Append( baseValue, BitConverter.GetBytes( GetType().GetHashCode() ) );
            // In the default unchecked context, CRC values above int.MaxValue wrap to negative
            // numbers. For example, 0xFFFFFFFF becomes -1.
            return (int) baseValue;
        }
    }
}
