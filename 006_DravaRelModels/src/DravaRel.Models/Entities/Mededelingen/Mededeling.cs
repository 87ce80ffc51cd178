using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Entities.Personen;
using DravaRel.Models.Repos.Links;
using DravaRel.Utils;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Mededelingen
{
    [DebuggerDisplay( "{Naam}" )]
    public class Mededeling : EntityBase
    {
        /// <summary>
        ///     De basisconstructor van een mededeling.
        /// </summary>
        internal Mededeling()
        {
        }

        /// <summary>
        ///     Maakt een nieuwe mededeling op basis van een bestaande.
        /// </summary>
        /// <param name="source">De bestaande met gevulde eigenschap-waardes.</param>
        internal Mededeling( Mededeling source ) : this( )
        {
            // The this() chain runs first, then every property is taken from the source.
            source.CopyProperties( this, true );
        }
        
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private string beo;
        /// <summary>
        ///     Titel van de mededeling.
        /// </summary>
        [JsonProperty( PropertyName = "onderwerp" )]
        public string Onderwerp
        {
            get => this.beo;
            internal set {
                if (this.beo == value) return;
                this.beo = value;
                this.OnPropertyChanged( nameof( this.Onderwerp ) );
            }
        }
        
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private string bep;
        /// <summary>
        ///     Inhoud van de mededeling.
        /// </summary>
        [ExternalData]
        [JsonProperty( PropertyName = "inhoud" )]
        public string Inhoud
        {
            get => this.bep;
            internal set {
                if (this.bep == value) return;
                this.bep = value;
                this.OnPropertyChanged( nameof( this.Inhoud ) );
            }
        }
        
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private bool beq;
        /// <summary>
        ///     Geeft aan of de persoon de mededeling al heeft gelezen.
        /// </summary>
        [JsonProperty( PropertyName = "isGelezen" )]
        public bool IsGelezen
        {
            get => this.beq;
            internal set {
                if ( this.beq == value ) return;
                this.beq = value;
                this.OnPropertyChanged( nameof( this.IsGelezen ) );
            }
        }
        
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private DateTime ber;
        /// <summary>
        ///     De begindatum van de mededeling.
        /// </summary>
        [JsonProperty( PropertyName = "begin" )]
        public DateTime Begin
        {
            get => this.ber;
            internal set {
                if ( this.ber == value ) return;
                this.ber = value;
                this.OnPropertyChanged( nameof( this.Begin ) );
            }
        }
        
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private DateTime bes;
        /// <summary>
        ///     De einddatum van de mededeling.
        /// </summary>
        [JsonProperty( PropertyName = "einde" )]
        public DateTime Einde
        {
            get => this.bes;
            internal set {
                if ( this.bes == value ) return;
                this.bes = value;
                // End is computed from Einde, so its listeners are told of the change as well.
                this.OnPropertyChanged( nameof( this.End ) );
                this.OnPropertyChanged( nameof( this.Einde ) );
            }
        }

        /// <summary>
        ///     De einddatum van de mededeling inclusief de einddag,
        ///     dus tot het einde van die dag.
        /// </summary>
        [JsonIgnore]
        public DateTime End
        {
            // This is computed on every read and never serialised. It only changes when Einde
            // changes.
            get => this.Einde.EndOfDay( );
        }
        
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private Medewerker bet;
        /// <summary>
        ///     De eigenaar van de mededeling.
        /// </summary>
        [JsonProperty( PropertyName = "eigenaar" )]
        public Medewerker Eigenaar
        {
            get => this.bet;
            internal set {
                if ( Equals( this.bet, value ) ) return;
                this.bet = value;
                this.OnPropertyChanged( nameof( this.Eigenaar ) );
            }
        }

        /// <summary>
        /// The property has only a getter, so the instance is never replaced. Json.NET adds the
        /// recipients into this existing collection.
        /// </summary>
        [ExternalData]
        [JsonProperty( PropertyName = "ontvangers" )]
        internal ObservableCollection<Deelname> OntvangersInternal { get; } = new ObservableCollection<Deelname>( );

        /// <summary>
        ///     De (mogelijke) ontvangers van de mededeling.
        /// </summary>
        [JsonIgnore]
        public ReadOnlyObservableCollection<Deelname> Ontvangers => new ReadOnlyObservableCollection<Deelname>( OntvangersInternal );

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private SelfLinks beu;
        /// <summary>
        ///     Links naar extra informatie in de API.
        /// </summary>
        [JsonProperty( PropertyName = "links" )]
        public SelfLinks Links
        {
            get => this.beu;
            internal set {
                // Equals decides whether a new Links value counts as a change. An equal but
                // different instance leaves the old reference in place.
                if (Equals(this.beu, value)) return;
                this.beu = value;
                this.OnPropertyChanged( nameof( this.Links ) );
            }
        }
        
        /// <summary>
        ///     Klonen van de mededeling.
        /// </summary>
        /// <returns>Nieuwe instantie.</returns>
        public override object Clone () => new Mededeling(this);
    }
}
