/*
 * Builds fresh Json.NET settings on each read: null members are omitted, enums are written as
 * names, ContactGegevensConverter is registered, and dates are converted to local time.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DravaRel.Models.Entities
{
    public static class Serialization
    {
        public static JsonSerializerSettings JsonSerializerSettings => new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            Converters = new List<JsonConverter>
            {
                new Newtonsoft.Json.Converters.StringEnumConverter(),
                new Converters.ContactGegevensConverter(),
            },
            DateTimeZoneHandling = DateTimeZoneHandling.Local
        };
    }
}
