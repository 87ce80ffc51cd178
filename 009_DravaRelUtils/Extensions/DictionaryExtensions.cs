/*
 * Builds modified dictionaries: ToCopy makes a new dictionary, even from null, and With sets a key
 * and returns the same instance so calls can be chained.
 */
using System.Collections.Generic;

namespace DravaRel.Utils.Extensions
{
    public static class DictionaryExtensions
    {
        public static Dictionary<TKey, TValue> ToCopy<TKey, TValue>(this IDictionary<TKey, TValue> source)
            => source == null ? new Dictionary<TKey, TValue>() : new Dictionary<TKey, TValue>(source);

        /// <summary>
        /// Writes into source itself, adding or overwriting the key; chained on a ToCopy result, it
        /// leaves the original dictionary untouched.
        /// </summary>
        public static Dictionary<TKey, TValue> With<TKey, TValue>(this Dictionary<TKey, TValue> source, TKey key, TValue value)
        {
            source[key] = value;
            return source;
        }
    }
}
