using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Cijfers
{
    /// <summary>
    /// The description together with the list of allowed text values for a grade.
    /// </summary>
    public class CijferTeksten : EntityBase
    {
        /// <summary>
        ///     De standaard-constructor van cijfer-teksten.
        /// </summary>
        internal CijferTeksten()
        {
        } 

        /// <summary>
        ///     Maakt een nieuwe <see cref="CijferTeksten" /> op basis van een bestaande.
        /// </summary>
        /// <param name="source">De bestaande met gevulde eigenschap-waardes.</param>
        protected CijferTeksten( CijferTeksten source )
        {
            // Every property comes from the source through CopyProperties. There is no base
            // constructor that copies.
            source.CopyProperties( this, true );
        }

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private string bfq;
        /// <summary>
        ///     De omschrijving van de cijfer-teksten.
        /// </summary>
        [JsonProperty( PropertyName = "omschrijving" )]
        public string Omschrijving {
            get => this.bfq;
            internal set {
                if ( this.bfq == value ) return;
                this.bfq = value;
                this.OnPropertyChanged( nameof( this.Omschrijving ) );
            }
        }

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private IList<CijferTekstWaarde> bfr;
        /// <summary>
        ///     De beschikbare waarden die bij deze cijfer-teksten horen.
        /// </summary>
        [JsonProperty( PropertyName = "waarden" )]
        public IList<CijferTekstWaarde> Waarden
        {
            get => this.bfr;
            internal set {
                // For a List<T>, Equals means the same instance. Assigning a new list with the
                // same items still notifies, but editing items inside the current list raises
                // nothing.
                if (Equals(this.Waarden, value)) return;
                this.bfr = value;
                this.OnPropertyChanged( nameof( this.Waarden ) );
            }
        }

        /// <summary>
        ///     Klonen van de cijfer-teksten.
        /// </summary>
        /// <returns>Nieuwe instantie.</returns>
        public override object Clone ()
        {
            // The clone is made through the copy constructor, so it copies whatever CopyProperties
            // copies.
            return new CijferTeksten( this );
        }
    }

    /// <summary>
    ///     Een te gebruiken waarde voor een cijfer-tekst.
    /// </summary>
    public class CijferTekstWaarde
    {
        /// <summary>
        ///     De waarde die gebruikt kan worden om een cijfertekst te wissen.
        /// </summary>
        public static CijferTekstWaarde Wissen => new CijferTekstWaarde( )
        {
            Code = string.Empty
        };

        /// <summary>
        ///     De interne code van de cijferwaarde.
        /// </summary>
        [JsonProperty( PropertyName = "code" )]
        public string Code { get; internal set; }
        /// <summary>
        ///     De omschrijving van de cijferwaarde/cijfer.
        /// </summary>
        [JsonProperty( PropertyName = "omschrijving" )]
        public string Omschrijving { get; internal set; }
        /// <summary>
        ///     De numerieke waarde van het cijfer.
        /// </summary>
        [JsonProperty( PropertyName = "waarde" )]
        public float Waarde { get; internal set; }
        /// <summary>
        ///     Geeft aan of het cijfer onvoldoende is.
        /// </summary>
        [JsonProperty( PropertyName = "isOnvoldoende" )]
        public bool IsOnvoldoende { get; internal set; }
        /// <summary>
        ///     Vanaf welke waarde het cijfer wordt geldig.
        /// </summary>
        [JsonProperty( PropertyName = "vanRange" )]
        public float VanRange { get; internal set; }
        /// <summary>
        ///     Tot welke waarde het cijfer wordt gekwalificeerd.
        /// </summary>
        [JsonProperty( PropertyName = "totRange" )]
        public float TotRange { get; internal set; } 
    }
}
