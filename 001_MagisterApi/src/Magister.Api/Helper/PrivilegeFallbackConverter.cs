/*
 * Deserializes a JSON value into List<AccessType>. It first reads the value as a normal list. If
 * Json.NET throws a serialization error, it reads the value again as an integer flags value of the
 * older format, splits it into its set bits and maps each bit onto the matching AccessType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DravaRel.Models.Entities.Accounts;
using Newtonsoft.Json;

namespace Magister.Api
{
    /// <summary>
    /// A compatibility converter for privileges that may be given as a bitmask
    /// </summary>
    public class PrivilegeFallbackConverter : JsonConverter
    {
        /// <summary>
        /// The integer in the JSON is tested against these bit values, so they must keep these
        /// exact numbers.
        /// </summary>
        [Flags]
        private enum OldAccessType
        {
            None = 0,
            Create = 1,
            Read = 2,
            Update = 4,
            Delete = 8
        }

        /// <summary>
        /// Applies only when the declared type is exactly List&lt;AccessType&gt;, not arrays or
        /// other collection types.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(List<AccessType>);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                // A new JsonSerializer carries none of the outer serializer's converters or
                // settings, so this converter is not entered again while reading the list.
                return new JsonSerializer().Deserialize<List<AccessType>>(reader);
            } catch (JsonSerializationException)
            {
                // The privilege is given as a bitmask.
                var bitmask = new JsonSerializer().Deserialize<OldAccessType>(reader);
                return EnumerateAccessTypes(bitmask).ToList();
            }
        }

        /// <summary>
        /// Example: flags 6 (Read|Update). GetValues yields None, Create, Read, Update and Delete.
        /// None and Create give 0 when masked and are skipped, Read gives 2 and Update gives 4, and
        /// Delete gives 0. The result is [Read, Update]. A bitmask of 0 gives an empty list, not
        /// [None], because None masked with anything is 0.
        /// </summary>
        private static IEnumerable<AccessType> EnumerateAccessTypes(OldAccessType flags)
        {
            foreach (OldAccessType enumValue in System.Enum.GetValues(typeof(OldAccessType)))
            {
                if ((flags & enumValue) != 0)
                {
                    yield return ToNewAccessType(enumValue);
                }
            }

            yield break;
        }

        /// <summary>
        /// Maps each member by name; the default branch sends any other value to AccessType.None.
        /// </summary>
        private static AccessType ToNewAccessType(OldAccessType t)
        {
            switch (t)
            {
                case OldAccessType.None:
                    return AccessType.None;
                case OldAccessType.Read:
                    return AccessType.Read;
                case OldAccessType.Create:
                    return AccessType.Create;
                case OldAccessType.Update:
                    return AccessType.Update;
                case OldAccessType.Delete:
                    return AccessType.Delete;
                default:
                    return AccessType.None;
            }
        }
    }
}
