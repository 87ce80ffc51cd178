/*
 * Makes Json.NET write DateTime and nullable DateTime values as UTC tick counts and read them back
 * as local times. ResolveContract attaches one shared converter to the contracts of those two
 * types, so every property of either type goes through it.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace DravaRel.Models
{
    internal class JsonDateTimeContractResolver : DefaultContractResolver
    {
        private static readonly JsonDateTimeTickConverter DateTimeTickConverter
            = new JsonDateTimeTickConverter();

        public override JsonContract ResolveContract(Type type)
        {
            var contract = base.ResolveContract(type);
            // Both the plain and the nullable type need a check, since each resolves to its own
            // contract.
            if (type == typeof(DateTime) || type == typeof(DateTime?))
            {
                contract.Converter = DateTimeTickConverter;
            }
            return contract;
        }

        private class JsonDateTimeTickConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
            }

            public override object ReadJson(JsonReader reader, Type objectType,
                object existingValue, JsonSerializer serializer)
            {
                // Tokens other than integers or already parsed dates, such as null or strings,
                // yield null.
                if (reader.TokenType != JsonToken.Integer && reader.TokenType != JsonToken.Date)
                {
                    return null;
                }

                if (reader.TokenType == JsonToken.Date)
                {
                    return (DateTime)reader.Value;
                }

                if (objectType == typeof(DateTime) || objectType == typeof(DateTime?))
                {
                    // Ticks are read as UTC: an integer 10000000 is one second's worth of ticks,
                    // then shifted by ToLocalTime into the local zone.
                    var ticks = (long)reader.Value;
                    return new DateTime(ticks, DateTimeKind.Utc).ToLocalTime();
                }

                return null;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                if (value is DateTime date)
                {
                    serializer.Serialize(writer, date.ToUniversalTime().Ticks);
                }
            }
        }
    }
}
