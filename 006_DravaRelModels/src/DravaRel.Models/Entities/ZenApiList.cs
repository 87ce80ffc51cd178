/*
 * Generic envelope with items, links and totalCount; the default constructor starts empty, while
 * the list constructor keeps the given list itself and sets TotalCount from its Count, so a null
 * list throws.
 */
using System.Collections.Generic;
using DravaRel.Models.Repos.Links;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities
{
    public class ZenApiList<T>
    {
        public ZenApiList()
        {
        }

        public ZenApiList(List<T> source)
        {
            Items = source;
            TotalCount = source.Count;
        }

        [JsonProperty(PropertyName = "items")]
        public List<T> Items { get; set; } = new List<T>();

        [JsonProperty(PropertyName = "links")]
        public ZenApiListLinks Links { get; set; } = new ZenApiListLinks();

        [JsonProperty(PropertyName = "totalCount")]
        public int TotalCount { get; set; }
    }
}
