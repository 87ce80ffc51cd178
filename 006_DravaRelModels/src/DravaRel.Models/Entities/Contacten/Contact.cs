using System.Diagnostics;
using System.Linq;
using DravaRel.Models.Repos.Links;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Contacten
{
    /// <summary>
    /// A contact shown by name in the API. It converts to itself through ToContact.
    /// </summary>
    public class Contact : EntityBase, IContact
    {
        /// <summary>
        ///     De basisconstructor van een <see cref="Contact"/>.
        /// </summary>
        internal Contact()
        {
        }

        /// <summary>
        ///     Maakt een nieuwe <see cref="Contact"/> op basis van een bestaande.
        /// </summary>
        /// <param name="source">De bestaande met gevulde eigenschap-waardes.</param>
        internal Contact( Contact source ) : this()
        {
            source.CopyProperties( this, true );
        }

        /// <summary>
        ///     Afkorting van <see cref="Weergavenaam"/>, eerste letter genomen
        ///     van het eerste en het laatste woord.
        /// </summary>
        public string Afkorting
        {
            get {
                // When there is no name, the result is an empty string and never null.
                if ( Weergavenaam == null ) return string.Empty;
                // The name is split on spaces only. Words containing '(' are skipped, so "Jan
                // (mentor)" gives "J".
                var parts = Weergavenaam.Split( ' ' ).Select( w => w.Trim( ) ).Where( w => !string.IsNullOrEmpty( w ) && !w.Contains( '(' ) );
                // The sequence is materialised once so that Count, First and Last do not each
                // rerun the split and filter.
                var enumerable = parts as string[] ?? parts.ToArray( );
                // If every word was filtered out, for example in "(extern)", there is no letter to
                // take.
                if ( enumerable.Count( ) == 0 ) return string.Empty;
                if ( enumerable.Count( ) > 1 )
                    return enumerable.First( ).First( ) + enumerable.Last( ).First( ).ToString( );
                return enumerable.First( ).First( ).ToString( );
            }
        }

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private string bev;
        /// <summary>
        ///     Weergavenaam in de api.
        /// </summary>
        [JsonProperty( PropertyName = "weergavenaam" )]
        public string Weergavenaam
        {
            get => this.bev;
            internal set {
                if (this.bev == value) return;
                this.bev = value;
                // Afkorting is computed from Weergavenaam, so its listeners must hear about this
                // change too.
                this.OnPropertyChanged( nameof( this.Afkorting ) );
                this.OnPropertyChanged( nameof( this.Weergavenaam ) );
            }
        }

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private ContactType bew;
        [JsonProperty( PropertyName = "type" )]
        public ContactType Type
        {
            get => this.bew;
            internal set {
                if ( this.bew == value ) return;
                this.bew = value;
                this.OnPropertyChanged( nameof( this.Type ) );
            }
        }

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private bool bex;
        /// <summary>
        ///     Geeft aan of het contact een ouder betreft.
        /// </summary>
        [JsonProperty( PropertyName = "isAanOuder" )]
        public bool IsAanOuder
        {
            get => this.bex;
            internal set {
                if ( this.bex == value ) return;
                this.bex = value;
                this.OnPropertyChanged( nameof( this.IsAanOuder ) );
            }
        }

        [DebuggerBrowsable( DebuggerBrowsableState.Never )]
        private SelfLinks bey;
        /// <summary>
        ///     Links naar extra informatie binnen de API.
        /// </summary>
        [JsonProperty( PropertyName = "links" )]
        public SelfLinks Links
        {
            get => this.bey;
            internal set {
                if ( Equals ( this.bey, value ) ) return;
                this.bey = value;
                this.OnPropertyChanged( nameof( this.Links ) );
            }
        }

        /// <summary>
        ///     Klonen van het contact.
        /// </summary>
        /// <returns>Nieuwe instantie.</returns>
        public override object Clone () => new Contact( this );
        
        /// <inheritdoc />
        public Contact ToContact () => new Contact( this );

        /// <inheritdoc />
        public override string ToString() => this.Weergavenaam?.Trim() ?? string.Empty;
    }
}
