/*
 * Reads enums like StringEnumConverter but does not fail on unknown input. JSON null, blank
 * strings, undefined values of a non-flags enum and anything the base converter rejects all become
 * the constructor's value, 0 by default. For a nullable enum, a JSON null stays null.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DravaRel.Utils
{
    public class UnknownEnumConverter : StringEnumConverter
    {
        private readonly int defaultValue;

        public UnknownEnumConverter() : this(0)
        {
        }

        public UnknownEnumConverter(int defaultValue)
        {
            this.defaultValue = defaultValue;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var enumType = Nullable.GetUnderlyingType(objectType) ?? objectType;

            if (reader.TokenType == JsonToken.Null)
            {
                return objectType == enumType ? Enum.ToObject(enumType, defaultValue) : null;
            }

            if (reader.TokenType == JsonToken.String && string.IsNullOrWhiteSpace(reader.Value?.ToString()))
            {
                return Enum.ToObject(enumType, defaultValue);
            }

            try
            {
                var value = base.ReadJson(reader, objectType, existingValue, serializer);
                // Flags enums are exempt, because a combination such as 3 is valid without being a
                // named member.
                if (value != null && !enumType.IsDefined(typeof(FlagsAttribute), false) && !Enum.IsDefined(enumType, value))
                {
                    return Enum.ToObject(enumType, defaultValue);
                }
                return value;
            }
            catch (JsonSerializationException)
            {
                return Enum.ToObject(enumType, defaultValue);
            }
        }
    }
}
