/*
 * Link returns null when the key is missing or its entry is null; SetLink replaces any existing
 * entry for the key with a new Link.
 */
using System.Collections.Generic;
using DravaRel.Models.Entities;
using DravaRel.Utils;

namespace DravaRel.Models.Extensions
{
    public static class LinksExtensions
    {
        public static string Link<TKey>(this IDictionary<TKey, Link> dict, TKey link)
        {
            Link hyper;
            dict.TryGetValue(link, out hyper);

            return hyper?.Href;
        }

        public static void SetLink<TKey>(this IDictionary<TKey, Link> dict, TKey link, string href)
        {
            dict[link] = new Link { Href = href };
        }
    }
}
