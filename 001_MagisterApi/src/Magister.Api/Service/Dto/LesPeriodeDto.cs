/*
 * Lesson period identified only by its Code string.
 */
using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    public class LesPeriodeDto
    {
        [JsonProperty("Code")]
        public string Code { get; set; }
    }
}
