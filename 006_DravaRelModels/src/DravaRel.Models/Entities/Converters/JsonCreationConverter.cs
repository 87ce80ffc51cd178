using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DravaRel.Models.Entities.Converters
{
    /// <summary>
    /// Base for converters that pick a concrete subtype from the JSON content before filling it.
    /// Writing is not supported and throws.
    /// </summary>
    public abstract class JsonCreationConverter< T > : JsonConverter
    {
        /// <summary>
        ///     Maakt de juiste subklasse aan op basis van het json-object.
        /// </summary>
        /// <param name="objectType">Het type van het doel-object.</param>
        /// <param name="jsonObject">Het json-object zelf.</param>
        protected abstract T Create( Type objectType, JObject jsonObject );


        /// <summary>
        ///     Checkt of de string omgezet kan worden naar de doel-class T.
        /// </summary>
        /// <returns>True als het omgezet kan worden, false als het niet kan worden omgezet.</returns>
        public override bool CanConvert( Type objectType )
        {
            // Also matches types derived from T, so the converter applies to every subtype.
            return typeof(T).IsAssignableFrom( objectType );
        }

        /// <summary>
        ///     Zet de gegeven json-string om naar een object met het type T.
        /// </summary>
        /// <param name="reader">De json reader met de json-string.</param>
        /// <param name="objectType">Het type van het object.</param>
        /// <param name="existingValue">Een eventueel al bestaand waardeobject.</param>
        /// <param name="serializer">De serializer om mee om te zetten.</param>
        public override object ReadJson( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer )
        {
            // Loading the whole object lets Create inspect fields first. The reader is consumed
            // here, so the population step reads through a new reader over the same JObject.
            var jsonObject = JObject.Load( reader );
            var target = Create( objectType, jsonObject );
            // When Create returns null, the result is null and nothing is populated.
            if ( target == null )
                return null;
            serializer.Populate( jsonObject.CreateReader( ), target );
            return target;
        }

        /// <summary>
        ///     Omzetten naar de JSON-variant wordt niet ondersteund.
        /// </summary>
        public override void WriteJson( JsonWriter writer, object value, JsonSerializer serializer )
        {
            // Serializing through this converter always throws.
            throw new NotSupportedException( );
        }
    }
}
