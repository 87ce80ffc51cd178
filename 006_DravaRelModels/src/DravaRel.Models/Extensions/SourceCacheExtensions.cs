/*
 * Brings a DynamicData cache keyed by int in line with a freshly fetched set of entities inside
 * one Edit batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DynamicData;
using DynamicData.Kernel;
using DravaRel.Models.Entities;

namespace DravaRel.Models.Extensions
{
    public static class SourceCacheExtensions
    {
        /// <summary>
        /// Keys that are cached but not fetched are removed, and fetched keys not yet cached are
        /// added. Keys in both keep their cached instance, which can be updated from the fetched
        /// one by CopyProperties and is emitted as Refresh. With cached keys 1, 2, 3 and fetched 2,
        /// 3, 4, key 1 is removed, 4 is added, and 2 and 3 are refreshed.
        /// </summary>
        public static void EditDiff<T>(this ISourceCache<T, int> cache, IEnumerable<T> items,
            bool copyProperties = true, bool includeExternalData = true) where T : EntityBase
        {
            cache.Edit(innerCache =>
            {
                var existingItems = innerCache.KeyValues.AsArray();
                var fetchedResult = innerCache.GetKeyValues(items).AsArray();

                var comparer = new KeyComparer<T, int>();

                var removes = existingItems.Except(fetchedResult, comparer).Select(kvp => kvp.Key);
                var clones = fetchedResult.Except(existingItems, comparer);

                //clone changes to the original set
                var cloneChanges = fetchedResult
                    .Select(kvp => new {existing = innerCache.Lookup(kvp.Key), @new = kvp}).Where(x => x.existing.HasValue)
                    .Select(x =>
                    {
                        if (copyProperties)
                            x.@new.Value.CopyProperties(x.existing.Value, includeExternalData);

                        return new Change<T,int>(ChangeReason.Refresh, x.@new.Key, x.existing.Value, x.existing);
                    });

                innerCache.Clone(new ChangeSet<T, int>(cloneChanges));
                innerCache.Remove(removes);
                innerCache.AddOrUpdate(clones);
            });
        }

        /// <summary>
        /// Compares pairs by key alone, so Except matches cached and fetched entries by key
        /// whatever the entity values are.
        /// </summary>
        internal sealed class KeyComparer<TObject, TKey> : IEqualityComparer<KeyValuePair<TKey, TObject>>
        {
            public bool Equals(KeyValuePair<TKey, TObject> x, KeyValuePair<TKey, TObject> y) => x.Key.Equals(y.Key);

            public int GetHashCode(KeyValuePair<TKey, TObject> obj) => obj.Key.GetHashCode();
        }
    }
}
