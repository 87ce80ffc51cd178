/*
 * Declares a settable LastFetched timestamp that a cached item carries.
 */
using System;

namespace Magister.Api.Storage.RefreshCache
{
    public interface IRefreshCacheItem
    {
        DateTime LastFetched { get; set; }
    }
}
