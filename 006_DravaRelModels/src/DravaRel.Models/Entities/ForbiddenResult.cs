/*
 * Error payload with message, type and description; HasOngeldigeSessieStatus is true only for that
 * exact, case-sensitive Fouttype and false when Fouttype is null.
 */
using Newtonsoft.Json;

namespace DravaRel.Models.Entities
{
    public class ForbiddenResult
    {
        public string Message { get; set; }
        public string Fouttype { get; set; }
        public string Omschrijving { get; set; }

        [JsonIgnore]
        public bool HasOngeldigeSessieStatus => Fouttype?.Equals("OngeldigeSessieStatus") ?? false;
    }
}
