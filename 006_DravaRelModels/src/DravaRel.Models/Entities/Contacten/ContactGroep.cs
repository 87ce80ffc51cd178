using System.Diagnostics;
using DravaRel.Models.Repos.Links;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Contacten
{
    /// <summary>
    /// Group contact. Afkorting is fixed, and ToString gives the trimmed Code, or an empty string
    /// when Code is null.
    /// </summary>
    public class ContactGroep : EntityBase, IContact
    {
        /// <summary>
        ///     De basisconstructor van een <see cref="ContactGroep" />.
        /// </summary>
        internal ContactGroep()
        {
        }

        /// <summary>
        ///     Maakt een nieuwe <see cref="ContactGroep" /> op basis van een bestaande.
        /// </summary>
        /// <param name="source">De bestaande met gevulde eigenschap-waardes.</param>
        internal ContactGroep( ContactGroep source ) : this()
        {
            // Passing true also copies external-data properties, so a clone keeps them.
            source.CopyProperties( this, true );
        }

        /// <summary>
        ///     Afkorting van de groep; altijd een lege string.
        /// </summary>
        public string Afkorting
        {
            // Groups have no abbreviation. Callers always get an empty string, never null.
            get { return string.Empty; }
        }

        /// <summary>
        /// Hidden from debugger views; inspect Code instead.
        /// </summary>
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private string bfe;
        /// <summary>
        ///     Code van de groep in de api.
        /// </summary>
        [JsonProperty( PropertyName = "code" )]
        public string Code
        {
            get => this.bfe;
            internal set {
                // Assigning an equal value raises no change notification.
                if ( this.bfe == value ) return;
                this.bfe = value;
                this.OnPropertyChanged( nameof( this.Code ) );
            }
        }

        /// <summary>
        /// Hidden from debugger views; inspect Type instead.
        /// </summary>
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private ContactGroepType bff;
        [JsonProperty( PropertyName = "type" )]
        public ContactGroepType Type
        {
            get => this.bff;
            internal set {
                // Unchanged values raise no notification.
                if ( this.bff == value ) return;
                this.bff = value;
                this.OnPropertyChanged( nameof( this.Type ) );
            }
        }

        /// <summary>
        /// Starts as an empty SelfLinks, so Links is not null after construction unless null is
        /// assigned.
        /// </summary>
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private SelfLinks bfg = new SelfLinks( );
        /// <summary>
        ///     Links naar extra informatie binnen de API.
        /// </summary>
        [JsonProperty( PropertyName = "links" )]
        public SelfLinks Links
        {
            get => this.bfg;
            internal set {
                // Uses object.Equals, so SelfLinks' own equality decides whether a notification is
                // raised.
                if ( Equals( this.bfg, value ) ) return;
                this.bfg = value;
                this.OnPropertyChanged( nameof( this.Links ) );
            }
        }

        /// <summary>
        ///     Klonen van het contact.
        /// </summary>
        /// <returns>Nieuwe instantie.</returns>
        public override object Clone () => new ContactGroep(this);
        /// <inheritdoc />
        public Contact ToContact () => new Contact {
            Id = Id,
            Type = ContactType.Groep
        };

        /// <inheritdoc />
        public override string ToString() => this.Code?.Trim() ?? string.Empty;
    }
}
