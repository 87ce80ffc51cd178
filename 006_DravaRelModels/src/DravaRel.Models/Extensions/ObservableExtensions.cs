/*
 * Small Rx helpers for deferred concatenation, shared replayed subscriptions, Unit projection,
 * main-thread side effects and turning an observable factory into a task factory.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using ReactiveUI;

namespace DravaRel.Models.Extensions
{
    public static class ObservableExtensions
    {
        public static IObservable<T> Concat<T>(this IObservable<T> source, Func<IObservable<T>> deferred)
        {
            // The second observable is created only when the first completes.
            return source.Concat(Observable.Defer(deferred));
        }

        public static IObservable<T> MulticastReplay<T>(this IObservable<T> source)
        {
            // The ReplaySubject is made once per call; while at least one subscriber is attached
            // they share one run, and late subscribers receive every earlier value.
            return source.Multicast(new ReplaySubject<T>()).RefCount();
        }

        /// <summary>
        ///  Transforms the source into <see cref="Unit"/> observable
        ///  Used to indicate state changed event.
        /// </summary>
        public static IObservable<Unit> ToUnit<T>(this IObservable<T> source)
        {
            return source.Select(_ => Unit.Default);
        }

        /// <summary>
        /// Executes onNext inside the given predicate
        /// </summary>
        /// <typeparam name="T">Any generic type</typeparam>
        /// <param name="predicate">The predicate</param>
        /// <param name="onNext">Executes this on next</param>
        public static IObservable<T> DoWhen<T>(this IObservable<T> source, Func<T, bool> predicate, Action<T> onNext)
        {
            // Values move to the main thread first, so the predicate and action run there; every
            // value passes on whether or not the predicate matches.
            return source.ObserveOn(RxApp.MainThreadScheduler).Do(i =>
            {
                if (predicate(i))
                {
                    onNext(i);
                }
            });
        }

        public static IObservable<T> DoOnMainThread<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.ObserveOn(RxApp.MainThreadScheduler).Do(onNext);
        }

        public static IObservable<T> DoOnMainThread<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
        {
            return source.ObserveOn(RxApp.MainThreadScheduler).Do(onNext, onCompleted);
        }

        public static IObservable<T> FinallyOnMainThread<T>(this IObservable<T> source, Action finallyAction)
        {
            return source.ObserveOn(RxApp.MainThreadScheduler).Finally(finallyAction);
        }

        public static Func<Task> ToTaskFunc(this Func<IObservable<Unit>> sourceFunc)
        {
            if (sourceFunc is null) return null;

            // A null function gives a null result. LastOrDefaultAsync lets an empty sequence
            // complete the task with default instead of failing, and each call of the returned
            // function subscribes again.
            return () => sourceFunc().LastOrDefaultAsync().ToTask();
        }
    }
}
