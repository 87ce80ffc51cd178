/*
 * Key-value cache with time-based expiry: Upsert stamps each entry with the UTC time, and each Get
 * first purges entries older than the timeout before it looks up the key. Every operation locks
 * the dictionary itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Magister.Api.Helper
{
    public class MemoryCache<TKey, TItem> : IMemoryCache<TKey, TItem> where TKey : class where TItem : class
    { 
        private readonly TimeSpan cacheTimeout;
        /// <summary>
        /// Each value is stored with its insert time; upserting a key again resets that time.
        /// </summary>
        private readonly Dictionary<TKey, (DateTime added, TItem value)> cache = new Dictionary<TKey, (DateTime, TItem)>();

        public MemoryCache(TimeSpan cacheTimeout)
        {
            this.cacheTimeout = cacheTimeout;
        }

        public void Upsert(TKey key, TItem value)
        {
            lock (cache)
            {
                cache[key] = (DateTime.UtcNow, value);
            }
        }

        /// <summary>
        /// I know, i know, getting with a side effect is weird.  But we're not following a strict read/write
        /// separation here.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public TItem Get(TKey key)
        {
            lock (cache)
            {
                // Expiry happens only here, on Get, and never on a timer.
                Purge();

                if (cache.TryGetValue(key, out var cachedResult))
                {
                    return cachedResult.value;
                }

                // Missing or expired keys return null, because TItem is a class.
                return default;
            }
        }

        private void Purge()
        {
            // Taking the lock again while Get already holds it works, because Monitor locks are
            // reentrant.
            lock (cache) {
                var expiryTime = DateTime.UtcNow - cacheTimeout;

                // ToList copies the matches first, so removing entries does not break the
                // enumeration. Example: with a 5-minute timeout, an entry added 6 minutes ago is
                // older than expiryTime and is removed.
                foreach (var item in this.cache.Where(x => x.Value.added < expiryTime).ToList())
                {
                    this.cache.Remove(item.Key);
                }
            }
        }

        public void Clear()
        {
            lock (cache)
            {
                cache.Clear();
            }
        }
    }
}
