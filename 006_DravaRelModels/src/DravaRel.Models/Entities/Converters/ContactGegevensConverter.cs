/*
 * Turns a JSON object into the matching contact-detail subclass; the base converter loads the
 * object, calls Create, then populates whatever instance it returns, and writing is disabled.
 */
using System;
using DravaRel.Models.Entities.Personen;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DravaRel.Models.Entities.Converters
{
    public class ContactGegevensConverter : JsonCreationConverter< ContactgegevenBase >
    {
        public override bool CanWrite => false;

        protected override ContactgegevenBase Create( Type objectType, JObject jsonObject )
        {
            // Reads the lowercase "type" key and parses it case-insensitively, so "EMAILADRES" and
            // "emailadres" both match.
            if ( jsonObject.TryGetValue( nameof( ContactgegevenBase.Type ).ToLower( ), out var typetoken ) &&
                 Enum.TryParse( typetoken.ToString( ), true, out ContactgegevenType type ) ) {
                switch ( type ) {
                    case ContactgegevenType.Emailadres:
                        var mailMetadata = jsonObject.ToObject< ContactGegevenEmail >( );
                        return mailMetadata;

                    case ContactgegevenType.Telefoonnummer:
                        var numberMetadata = jsonObject.ToObject< ContactGegevenTelefoonnummer >( );
                        return numberMetadata;

                    case ContactgegevenType.Onbekend:
                        // A null result makes the base ReadJson return null without populating.
                        return null;

                    default:
                        // Any other enum value fails loudly rather than being skipped.
                        throw new ArgumentException( $"Unhandled {nameof(ContactgegevenBase)}" + $" enum type: {type}" );
                }
            }

            return null;
        }
    }
}
