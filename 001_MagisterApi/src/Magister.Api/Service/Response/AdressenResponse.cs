/*
 * Holds a list of AdresOuderDto items and a total count, bound by Json.NET to the JSON keys items
 * and totalCount.
 */
using Magister.Api.Service.Dto;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Magister.Api.Service.Response
{
    public class AdressenResponse
    {
        [JsonProperty("items")]
        public List<AdresOuderDto> Items { get; set; }

        [JsonProperty("totalCount")]
        public int TotalCount { get; set; }
    }
}
