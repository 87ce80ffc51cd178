/*
 * Turns observable errors into values: a Catch handler that yields a default, a null result for
 * missing cache keys, and a stream of a source's error.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;

namespace DravaRel.Models.Extensions
{
    public static class ObservableErrorExtensions
    {
        public static Func<Exception, IObservable<T>> DefaultProviderCacheOnError<T>()
        {
            return ex =>
            {
                return Observable.Return(default(T));
            };
        }

        public static IObservable<T> ReturnNullOnKeyNotFoundException<T>(this IObservable<T> source)
            where T : class
        {
            // Only KeyNotFoundException becomes a single null followed by completion; any other
            // exception is rethrown from the handler and reaches the subscriber as an error.
            return source.Catch<T, Exception>(ex =>
            {
                if (ex is KeyNotFoundException)
                {
                    return Observable.Return(default(T));
                }

                throw ex;
            });
        }

        public static IObservable<Exception> ToObservableException<T>(this IObservable<T> source)
        {
            // Values are dropped and normal completion yields nothing, so the result holds an
            // exception only when the source fails.
            return source.SelectMany(
                _ => Observable.Empty<Exception>(),
                ex => Observable.Return(ex),
                () => Observable.Empty<Exception>());
        }
    }
}
