/*
 * Contract for a cache of objects stored under string keys. Every operation returns an observable:
 * insert with optional expiry, read one object or all of a type, read creation time, invalidate,
 * vacuum and flush.
 */
using System;
using System.Collections.Generic;
using System.Reactive;

namespace DravaRel.Utils.Services
{
    public interface IObjectCache
    {
        IObservable<Unit> InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null);

        IObservable<T> GetObject<T>(string key);

        IObservable<IEnumerable<T>> GetAllObjects<T>();

        IObservable<DateTimeOffset?> GetObjectCreatedAt<T>(string key);

        IObservable<Unit> InvalidateObject<T>(string key);

        IObservable<Unit> Invalidate(string key);

        IObservable<Unit> InvalidateAll();

        IObservable<Unit> Vacuum();

        IObservable<Unit> Flush();
    }
}
