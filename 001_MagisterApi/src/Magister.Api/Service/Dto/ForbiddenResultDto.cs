/*
 * Error body of a forbidden response, bound by property name.
 */
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    public class ForbiddenResultDto
    {
        public string Message { get; set; }
        public string Fouttype { get; set; }
        public string Omschrijving { get; set; }

        /// <summary>
        /// Compares Fouttype case-sensitively with the exact text OngeldigeSessieStatus and yields
        /// false when Fouttype is null. JsonIgnore keeps this value out of serialized output.
        /// </summary>
        [JsonIgnore]
        public bool HasOngeldigeSessieStatus => Fouttype?.Equals("OngeldigeSessieStatus") ?? false;
    }
}
