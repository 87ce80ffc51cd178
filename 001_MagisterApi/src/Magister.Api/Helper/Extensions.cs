/*
 * Helper extensions: an in-place sort for ObservableCollection driven by a Comparison delegate,
 * case-insensitive string-to-enum parsing with a fallback, and a deep copy made through a Json.NET
 * round trip.
 */
using Magister.Api.Helper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Magister.Api.Helper
{
    public static class Extensions
    {
        public static void Sort<T>(this ObservableCollection<T> collection, Comparison<T> comparison, bool descending = false)
        {
            var comparer = new Comparer<T>(comparison);
            var sorted = descending ? collection.OrderByDescending(item => item, comparer).ToList() : collection.OrderBy(item => item, comparer).ToList();
            // Reorders in place: for each sorted position i, the loop finds the matching item from
            // i onward and moves it to i, so the collection raises move notifications and is not
            // rebuilt.
            for (var i = 0; i < sorted.Count; i++)
            {
                // The search starts at i because positions before i are already settled;
                // duplicates that compare equal are interchangeable, so the first match works.
                var j = i;
                while (!EqualityComparer<T>.Default.Equals(collection[j], sorted[i])) j++;
                collection.Move(j, i);
            }
        }

        /// <summary>
        /// Adapts a Comparison delegate to IComparer so OrderBy and OrderByDescending can use it.
        /// </summary>
        class Comparer<T> : IComparer<T>
        {
            private readonly Comparison<T> _comparison;
            public Comparer(Comparison<T> comparison) { _comparison = comparison; }

            public int Compare(T x, T y) { return _comparison(x, y); }
        }

        public static TEnum ToEnum<TEnum>(this string value, TEnum defaultValue)
where TEnum : struct
        {
            // Null or empty strings return the default without any attempt to parse.
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }

            TEnum result;
            // Parsing ignores case, and any value that does not parse returns defaultValue.
            return System.Enum.TryParse(value, true, out result) ? result : defaultValue;
        }

        public static U Clone<U>(this U source)
        {
            // Copies by serializing to JSON and reading it back, so only members that Json.NET
            // serializes carry over.
            return JsonConvert.DeserializeObject<U>(JsonConvert.SerializeObject(source));
        }
    }
}
