/*
 * Adds reactive helpers that view models use to watch collections, properties, search input and
 * connectivity. The collection helpers read DynamicData change sets to react to added items, take
 * the first match, or join items into one string that updates as the collection changes. The
 * property helpers follow a property across objects that may be replaced, filter search text, and
 * keep a bool property in step with connectivity. That last subscription is added to the view
 * model's Subscriptions, so it ends when they are disposed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using DravaRel.Utils;
using DravaRel.Utils.Services;
using ReactiveUI;

namespace DravaRel.ViewModels.Extensions
{
    public static class ViewModelExtensions
    {
        public static IObservable<IChangeSet<T>> OnItemsAdded<T>(this IObservable<IChangeSet<T>> source,
            Action<IEnumerable<T>> onItemsAdded)
        {
            // Change sets pass through untouched. The callback runs once per change set, with
            // single adds and add-ranges flattened into one lazily evaluated sequence and every
            // other reason skipped, so a change set holding only removals still calls it with an
            // empty sequence.
            return source.Do(changes => onItemsAdded(changes
                .SelectMany(change =>
                {
                    switch (change.Reason)
                    {
                        case ListChangeReason.Add:
                        {
                            return new[] {change.Item.Current};
                        }
                        case ListChangeReason.AddRange:
                        {
                            return change.Range.AsEnumerable();
                        }
                        default:
                        {
                            return new T[0];
                        }
                    }
                })));
        }

        public static IObservable<T> FilterTakeFirst<T>(this IObservable<IChangeSet<T, int>> source,
            Func<T, bool> predicate)
        {
            // ToCollection emits the full filtered collection; Take(1) keeps only its first
            // emission and then completes. FirstOrDefault returns that collection's first item, or
            // default(T) when it is empty.
            return source.Filter(predicate)
                .ToCollection()
                .Take(1)
                .Select(c => c.FirstOrDefault());
        }

        /// <summary>
        /// string.Join uses each item's ToString, so items 'a' and 'b' give 'a, b'. StartWith makes
        /// an empty string the first value, before any change set arrives.
        /// </summary>
        public static IObservable<string> StringJoin<T, TKey>(this IObservable<IChangeSet<T, TKey>> source,
            string seperator = ", ") =>
            source.ToCollection().Select(objects => string.Join(seperator, objects)).StartWith(string.Empty);

        public static IObservable<string> StringJoin<T, TProperty>(this ReadOnlyObservableCollection<T> source,
            Expression<Func<T, TProperty>> propertyAccessor, string seperator = ", ") where T : INotifyPropertyChanged
        {
            // The accessor is compiled once per call and reused for every item that Transform
            // projects.
            var propertyAccessorCompiled = propertyAccessor.Compile();

            // Items are keyed by GetHashCode, so items with equal hash codes share one key.
            // AutoRefresh re-reads the accessed property when it changes, so editing an item, not
            // only adding or removing one, produces a new joined string.
            return source.ToObservableChangeSet(x => x.GetHashCode())
                .AutoRefresh(propertyAccessor)
                .Transform(propertyAccessorCompiled)
                .ToCollection()
                .Select(strings => string.Join(seperator, strings))
                .StartWith(string.Empty);
        }

        public static IObservable<TProperty> WhenValueChangedWithFallback<T, TProperty>(this IObservable<T> source,
            Expression<Func<T, TProperty>> propertyAccessor, TProperty defaultValue)
            where T : INotifyPropertyChanged
        {
            // Each object from source gets its own property stream, and Switch drops the previous
            // one, so after source emits A and then B, changes on A are ignored. The fallback
            // stands in when the property path hits a null, and defaultValue is emitted before any
            // object arrives.
            return source.Select(t => t.WhenValueChanged(propertyAccessor, fallbackValue: () => defaultValue))
                .Switch()
                .StartWith(defaultValue)
                .ObserveOn(RxApp.MainThreadScheduler);
        }

        public static bool Expired(this int seconds, DateTime reference)
        {
            // True when reference lies before the moment the given number of seconds ago. With
            // seconds 60, a reference 90 seconds before AppDateTime.Now is expired, while one
            // exactly 60 seconds before is not, because the comparison is strict.
            return AppDateTime.Now.AddSeconds(-seconds) > reference;
        }

        public static IObservable<string> SearchWith<TViewModel>(this TViewModel viewModel,
            Expression<Func<TViewModel, string>> searchProperty) where TViewModel : ViewModelBase
        {
            // Throttle emits only after 333 ms pass without a new value. Nulls, and text arriving
            // while offline, are dropped before Trim, so Trim never sees null. After trimming,
            // text containing anything other than letters, digits and whitespace is dropped: 'abc
            // 1' passes, 'abc-1' does not, and an empty string passes because All is true for no
            // characters. Publish with RefCount shares one upstream subscription among all
            // subscribers.
            return viewModel.WhenValueChanged(searchProperty)
                .Throttle(TimeSpan.FromMilliseconds(333), RxApp.TaskpoolScheduler)
                .Where(searchText => searchText != null && viewModel.Services.Connectivity.IsConnected)
                .Select(searchText => searchText.Trim())
                .Where(searchText => searchText.All(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c)))
                .Publish()
                .RefCount()
                .ObserveOn(RxApp.MainThreadScheduler);
        }

        public static IDisposable SetupAndDisposeConnectivity<TViewModel>(this TViewModel viewModel,
            Expression<Func<TViewModel, bool>> property)
            where TViewModel : ViewModelBase
        {
            // The returned subscription is also added to viewModel.Subscriptions, so disposing
            // those ends the connectivity updates.
            return viewModel.SetupConnectivity(property).Subscribe().DisposeWith(viewModel.Subscriptions);
        }
        
        private static IObservable<bool> SetupConnectivity<TViewModel>(this TViewModel viewModel,
            Expression<Func<TViewModel, bool>> property, bool notifyOnInitialValue = false)
            where TViewModel : ViewModelBase
        {
            // The property is set from the current state right away because the stream below is
            // created with notifyOnInitialValue false here and reports only later changes.
            viewModel.SetPropertyValue(property, viewModel.Services.Connectivity.IsConnected);

            return viewModel.Services.Connectivity
                .WhenValueChanged(conn => conn.IsConnected, notifyOnInitialValue)
                .Do(isConnected => viewModel.SetPropertyValue(property, isConnected));
        }
    }
}
