/*
 * Holds the links read from a "links" JSON array.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DravaRel.Models.Entities
{
    public class WebHostMetadata
    {
        [JsonProperty(PropertyName = "links")]
        public List<Link> Links { get; set; }
    }
}
