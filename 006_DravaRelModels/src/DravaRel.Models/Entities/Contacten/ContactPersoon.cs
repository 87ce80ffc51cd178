using System.Diagnostics;
using DravaRel.Models.Entities.Personen;
using DravaRel.Models.Repos.Links;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Contacten
{
    /// <summary>
    /// A person as a contact. ToContact keeps only Id and the Persoon type, and drops the other
    /// fields.
    /// </summary>
    public class ContactPersoon : Persoon, IContact
    {
        /// <summary>
        ///     De basisconstructor van een <see cref="ContactPersoon" />.
        /// </summary>
        internal ContactPersoon()
        {
        }

        /// <summary>
        ///     Maakt een nieuwe <see cref="ContactPersoon" /> op basis van een bestaande.
        /// </summary>
        /// <param name="source">De bestaande met gevulde eigenschap-waardes.</param>
        internal ContactPersoon( ContactPersoon source ) : this()
        {
            // The this() chain runs before the copy. Any defaults it sets are then overwritten by
            // the source values.
            source.CopyProperties( this, true );
        }

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private string bfh;
        /// <summary>
        ///     De code van de gekoppelde persoon in de API.
        /// </summary>
        [JsonProperty( PropertyName = "code" )]
        public string Code
        {
            get => this.bfh;
            internal set {
                if ( this.bfh == value ) return;
                this.bfh = value;
                // DisplaySubtitle returns Code, so a change to Code must also notify
                // DisplaySubtitle.
                this.OnPropertyChanged( nameof( this.DisplaySubtitle ) );
                this.OnPropertyChanged( nameof( this.Code ) );
            }
        }

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private ContactPersoonType bfi;
        [JsonProperty( PropertyName = "type" )]
        public ContactPersoonType Type
        {
            get => this.bfi;
            internal set {
                if ( this.bfi == value ) return;
                this.bfi = value;
                this.OnPropertyChanged( nameof( this.Type ) );
            }
        }
        
        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private string bfj;
        /// <summary>
        ///     Stamklas van de persoon, of <code>null</code> als de
        ///     persoon geen stamklas heeft.
        /// </summary>
        [JsonProperty( PropertyName = "klas" )]
        public string Klas
        {
            // This is null when the person has no stamklas, so callers must handle null.
            get => this.bfj;
            internal set {
                if ( this.bfj == value ) return;
                this.bfj = value;
                this.OnPropertyChanged( nameof( this.Klas ) );
            }
        }
        
        /// <inheritdoc />
        public override string DisplaySubtitle => this.Code;
        
        /// <summary>
        ///     Klonen van het contact persoon.
        /// </summary>
        /// <returns>Nieuwe instantie.</returns>
        public override object Clone () => new ContactPersoon( this );
        /// <inheritdoc />
        public Contact ToContact () => new Contact {
            Id = Id,
            Type = ContactType.Persoon
        };

        /// <inheritdoc />
        public override string ToString() => this.ComposedName.Trim();
    }
}
