using System.Diagnostics;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Personen
{
    /// <summary>
    /// A home class, identified by its Code.
    /// </summary>
    public class Stamklas : EntityBase
    {
        /// <summary>
        ///     De basisconstructor van een <see cref="Stamklas" />.
        /// </summary>
        internal Stamklas()
        {
        }

        /// <summary>
        ///     Maakt een nieuwe <see cref="Stamklas" /> op basis van een bestaande.
        /// </summary>
        /// <param name="source">De bestaande met gevulde eigenschap-waardes.</param>
        internal Stamklas( Stamklas source ) : this()
        {
            // The this() chain runs first, then every property is taken from the source.
            source.CopyProperties( this, true );
        }

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private string ben;

        /// <summary>
        ///     De afkorting en tevens bestaansgrond van de stamklas.
        /// </summary>
        [ JsonProperty( PropertyName = "code" ) ]
        public string Code
        {
            get => this.ben;
            internal set {
                // Assigning the same code again changes nothing and raises no notification.
                if ( this.ben != value ) {
                    this.ben = value;
                    this.OnPropertyChanged( nameof( this.Code ) );
                }
            }
        }

        /// <summary>
        ///     Klonen van de stamklas.
        /// </summary>
        /// <returns>Nieuwe instantie.</returns>
        public override object Clone( )
        {
            return new Stamklas( this );
        }
    }
}
