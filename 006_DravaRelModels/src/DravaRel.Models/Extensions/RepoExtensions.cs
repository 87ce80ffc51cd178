using DravaRel.Models.Entities;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using DravaRel.Models.Repos;
using DravaRel.Utils;
using DravaRel.Utils.Services;
using System.Threading.Tasks;
using DravaRel.Models.Entities.Agenda;
using System.Threading;
using ReactiveUI;

namespace DravaRel.Models.Extensions
{
    public static class RepoExtensions
    {
        /// <summary>
        /// Attemps to retrieve a value from the cache or return null
        /// </summary>
        public static Task<T> TryGetObject<T>(this IObjectCache cache, string key)
            where T : class
        {
            // A missing key yields null, and any other cache error faults the task.
            return cache.GetObject<T>(key).ReturnNullOnKeyNotFoundException()
                .ToTask();
        }

        public static async Task<ZenApiList<T>> GetOrReturnZenApiList<T>(this IObjectCache cache, string uri, ZenApiList<T> defaultValue)
            where T : EntityBase
        {
            var result = await cache.TryGetObject<ZenApiList<T>>(uri);
            // A cached null is also replaced by defaultValue.
            if (result == null)
            {
                return defaultValue;
            }

            return result;
        }

        /// <summary>
        /// Edits and updates the given item in the list
        /// </summary>
        public static IObservable<Unit> EditItem<T>(this IObjectCache cache, Endpoint<ZenApiList<T>> endpoint, T item, Action<T> editFunc)
            where T : class
        {
            return cache.EditItem(endpoint, cacheList =>
            {
                cacheList.Items.EditItem(item, editFunc);
                return cacheList;
            });
        }

        /// <summary>
        /// Edits and updates the given item in the list
        /// </summary>
        public static IObservable<Unit> EditItem<T>(this IObjectCache cache, Endpoint<ZenApiList<T>> endpoint, Func<IEnumerable<T>, T> findItemFunc, Action<T> editFunc)
            where T : class
        {
            return cache.EditItem(endpoint, cacheList =>
            {
                cacheList.Items.EditItem(findItemFunc, editFunc);
                return cacheList;
            });        }

        /// <summary>
        /// Appends the item to the list. If settings this list for the first time then create a new with already contained item.
        /// </summary>
        public static IObservable<Unit> AddOrInsertItem<T>(this IObjectCache cache, Endpoint<ZenApiList<T>> endpoint, T item)
            where T : EntityBase
        {
            // EditItem emits nothing when the Uri is null or the key is absent. In that case a new
            // list holding only this item is stored. Either branch emits one Unit.
            return Observable.Defer(() => cache.EditItem(endpoint, item.AddToZenApiList()).IsEmpty())
                .SelectMany(
                isEmpty => isEmpty
                    ? cache.InsertObject(endpoint, new ZenApiList<T>(new List<T>() { item })) // If empty then edit was cancelled - List<T> is empty
                    : Observable.Return(Unit.Default)); // Otherwise list was edited successfully
        }

        public static IObservable<Unit> EditItem<T>(this IObjectCache cache, Endpoint<T> endpoint, Func<T, T> editFunc)
        {
            return Observable.Defer(() =>
            {
                // A null endpoint or Uri completes empty before the semaphore is taken. A missing
                // key also completes empty, which AddOrInsertItem reads as "nothing edited".
                if (endpoint?.Uri is null)
                    return Observable.Empty<Unit>();

                // Taken synchronously on the subscribing thread, before SubscribeOn. The caller
                // blocks until the previous edit's Finally releases it. This keeps one
                // read-modify-write at a time, so concurrent edits don't overwrite each other.
                EditItemSemaphore.Wait();

                // If any errors happen then the list will have to be completely refetched.
                return cache.GetObject<T>(endpoint.Uri)
                    .SelectMany(cacheItem => cache.InsertObject(endpoint, editFunc(cacheItem)))
                    .Catch<Unit, KeyNotFoundException>(ex =>
                    {
                        // Means value wasn't in cache so don't have to re-update
                        return Observable.Empty<Unit>();
                    })
                .SubscribeOn(RxApp.TaskpoolScheduler)
                .Finally(() => EditItemSemaphore.Release());
            });
        }
        
        public static RepoGetType GetAndFetch(this bool forceRefresh) 
            => forceRefresh ? RepoGetType.GetAndForceFetch : RepoGetType.GetAndFetch;
        
        /// <summary>
        /// forceRefresh maps to ForceFetch, which skips the initial cache read.
        /// </summary>
        public static RepoGetType GetOrFetch(this bool forceRefresh) 
            => forceRefresh ? RepoGetType.ForceFetch : RepoGetType.GetOrFetch;

        /// <summary>
        /// True only for the two force variants.
        /// </summary>
        public static bool ForceFetch(this RepoGetType getType)
        {
            switch (getType)
            {
                case RepoGetType.ForceFetch:
                case RepoGetType.GetAndForceFetch:
                    return true;
            }
            
            return false;
        }

        /// <summary>
        /// Single permit shared by all endpoints and types, so edits to different keys also wait
        /// for each other.
        /// </summary>
        private static readonly SemaphoreSlim EditItemSemaphore = new SemaphoreSlim(1, 1);
    }
}
