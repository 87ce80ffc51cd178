/*
 * Maps the JSON value "boekenvergeten", compared after lowercasing, to RedenType.MateriaalVergeten
 * and leaves every other value to the UnknownEnumConverter base.
 */
using DravaRel.Models.Entities.Agenda;
using DravaRel.Utils;
using Newtonsoft.Json;
using System;

namespace DravaRel.Models.Helpers
{
    public class RedenTypeEnumConverter : UnknownEnumConverter
    {
        public RedenTypeEnumConverter(int defaultValue) : base(defaultValue)
        {
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // ToString means non-string tokens are compared as text too; a null value goes
            // straight to the base.
            if (reader.Value?.ToString().ToLower() == "boekenvergeten")
            {
                return RedenType.MateriaalVergeten;
            }

            return base.ReadJson(reader, objectType, existingValue, serializer);
        }
    }
}
