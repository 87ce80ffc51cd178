using Newtonsoft.Json;

namespace Magister.Api.Service.Dto
{
    /// <summary>
    /// Een maatregel-object voor dataoverdracht
    /// </summary>
    public class MaatregelGetDto
    {
        /// <summary>
        /// Het id
        /// </summary>
        [JsonProperty("Id")]
        public int Id { get; set; }

        /// <summary>
        /// De omschrijving van de maatregel
        /// </summary>
        [JsonProperty("Omschrijving")]
        public string Omschrijving { get; set; }
    }
}
