using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Reactive;
using DynamicData.Binding;
using DravaRel.Models.Entities;
using DravaRel.Utils;

namespace DravaRel.Models
{
    /// <summary>
    /// Provides extensions for collections of <see cref="EntityBase"/>s.
    /// </summary>
    internal static class EntityListExtension
    {
        /// <summary>
        /// Determines whether all <see cref="EntityBase"/> elements of two corresponding sequences satisfy a condition.
        /// </summary>
        /// <typeparam name="T">Related <see cref="EntityBase"/> sub-class.</typeparam>
        /// <param name="source">Sequence to compare with.</param>
        /// <param name="destination">Sequence to compare with <c>source</c>.</param>
        /// <param name="additionalValidation">An optional additional validation.</param>
        public static bool SequenceEqual<T>(this IEnumerable<T> source, IEnumerable<T> destination, Func<T, T, bool> additionalValidation)
            where T : EntityBase
        {
            // Count() may enumerate each sequence fully. Differing lengths return false here,
            // because Zip stops at the shorter sequence and would miss extra items.
            if (source.Count() != destination.Count())
                return false;

            // Pairs are compared with == as resolved for EntityBase. A null additionalValidation
            // skips the extra check.
            return !source
                .Zip(destination, (x, y) => x == y && (additionalValidation == null || additionalValidation(x, y)))
                .Any(equal => !equal);
        }

        /// <summary>
        /// Merges the specified <see cref="EntityBase"/> enumeration with a destination list.
        /// </summary>
        /// <typeparam name="T">Related <see cref="EntityBase"/> sub-class.</typeparam>
        /// <param name="source">Enumeration to merge with destination.</param>
        /// <param name="destination">List to merge with source.</param>
        /// <param name="appendAndUpdateOnly">If <c>true</c> only new instances will be added, without removing missing instances.</param>
        /// <param name="includeExternalData"><c>true</c> to copy properties where
        /// the <see cref="ExternalDataAttribute"/> is true.</param>
        public static Unit MergeWith<T>(this IEnumerable<T> source, IList<T> destination,
            bool appendAndUpdateOnly = false, bool includeExternalData = false) where T : EntityBase, IComparable
        {
            // Default threshold: notifications are suspended when the item counts differ by 20 or
            // more.
            return MergeWith(source, destination, appendAndUpdateOnly, includeExternalData, 20);
        }

        /// <summary>
        /// Merges the specified <see cref="EntityBase"/> enumeration with a destination list.
        /// </summary>
        /// <typeparam name="T">Related <see cref="EntityBase"/> sub-class.</typeparam>
        /// <param name="source">Enumeration to merge with destination.</param>
        /// <param name="destination">List to merge with source.</param>
        /// <param name="appendAndUpdateOnly">If <c>true</c> only new instances will be added, without removing missing instances.</param>
        /// <param name="includeExternalData"><c>true</c> to copy properties where
        /// the <see cref="ExternalDataAttribute"/> is true.</param>
        /// <param name="suspendCount">If merging more than this count, notifications of a <see cref="ObservableCollectionExtended{T}"/> will be suspended (if applicable).</param>
        public static Unit MergeWith<T>(this IEnumerable<T> source, IList<T> destination,
            bool appendAndUpdateOnly, bool includeExternalData, int suspendCount) where T : EntityBase, IComparable
        {
            var observableCollection = destination as ObservableCollectionExtended<T>;
            // Only ObservableCollectionExtended destinations are suspended. A null suspender is
            // allowed in using, and nothing is disposed then.
            var suspender = observableCollection != null && ShouldSuspend(source, destination, suspendCount)
                ? observableCollection.SuspendNotifications()
                : null;
            using (suspender)
            {
                // Removal runs first, so the Equals lookups below scan a smaller list and items
                // about to be removed are never updated.
                if (!appendAndUpdateOnly)
                    destination.RemoveMissing(source);

                foreach (T instance in source)
                {
                    // Each item updates its Equals match or inserts a clone, so source instances
                    // themselves are never stored in destination.
                    instance.MergeWith(destination, includeExternalData);
                }

                // Sorting again is needed because copied properties can change the CompareTo order
                // of existing items.
                if (destination is ObservableCollection<T> observableCollectionSorted)
                    observableCollectionSorted.Sort();
            }

            return Unit.Default;
        }

        /// <summary>
        /// Merges the specified <see cref="EntityBase"/> with the given list of <see cref="EntityBase"/>s.
        /// </summary>
        /// <typeparam name="T">Related <see cref="EntityBase"/> sub-class.</typeparam>
        /// <param name="source">Instance to merge with destination.</param>
        /// <param name="destination">List to merge with source.</param>
        /// <param name="includeExternalData"><c>true</c> to copy properties where
        /// the <see cref="ExternalDataAttribute"/> is true.</param>
        public static Unit MergeWith<T>(this T source, IList<T> destination, bool includeExternalData = false)
            where T : EntityBase, IComparable
        {
            // Matching uses Equals rather than ==, so an equal but distinct instance in the list
            // is updated in place.
            var item = destination.FirstOrDefault(source.Equals);
            if (item != null)
                source.CopyProperties(item, includeExternalData);
            else
                destination.InsertSorted((T)source.Clone());

            return Unit.Default;
        }

        /// <summary>
        /// Removes items from the list which are not available in the enumerable.
        /// </summary>
        /// <typeparam name="T">Item type.</typeparam>
        /// <param name="listToUpdate">List to remove missing items from.</param>
        /// <param name="source">Instances to keep.</param>
        public static void RemoveMissing<T>(this IList<T> listToUpdate,
            IEnumerable<T> source) where T : class, IComparable
        {
            // Items are collected first, because removing while enumerating the list would
            // invalidate that enumeration.
            var toRemove = new List<T>();
            foreach (T item in listToUpdate)
            {
                // source is enumerated once per list item, so pass a materialized collection
                // rather than a lazy query.
                if (!source.Any(item.Equals))
                    toRemove.Add(item);
            }
            foreach (T item in toRemove)
            {
                listToUpdate.Remove(item);
            }
        }

        /// <summary>
        /// Removes items from the list matching the condition.
        /// </summary>
        /// <typeparam name="T">Related <see cref="EntityBase"/> sub-class.</typeparam>
        /// <param name="listToUpdate">List to remove matching items from.</param>
        /// <param name="toRemove">The condition for removing items.</param>
        /// <returns>Collection of removed items</returns>
        public static IEnumerable<T> RemoveWhere<T>(this IList<T> listToUpdate, Func<T, bool> toRemove) where T : EntityBase, IComparable
        {
            // Copy to new list to avoid changes during iteration:
            var removedItems = listToUpdate.Where(toRemove).ToList();
            foreach (var item in removedItems)
            {
                listToUpdate.Remove(item);
            }

            return removedItems;
        }

        /// <summary>
        /// Sorts an <see cref="ObservableCollection{T}"/> in place.
        /// </summary>
        /// <typeparam name="T">Item type.</typeparam>
        /// <param name="collection">Collection to sort.</param>
        /// <exception cref="ArgumentNullException">Collection parameter is <c>null</c>.</exception>
        public static void Sort<T>(this ObservableCollection<T> collection) where T : EntityBase, IComparable
        {
            if (collection == null) throw new ArgumentNullException(nameof(collection));

            // Selection sort with Move picks the first minimum and shifts the others, so equal
            // items keep their order. Each change raises a move notification. Comparisons grow
            // quadratically.
            for (var i = 0; i < collection.Count - 1; i++)
            {
                var min = i;
                for (var j = i + 1; j < collection.Count; j++)
                {
                    if (collection[j].CompareTo(collection[min]) < 0)
                        min = j;
                }
                if (min != i)
                    collection.Move(min, i);
            }
        }

        /// <summary>
        /// Adds the <typeparamref name="T"/> to the destination list, or merges its values with the currently added instance.
        /// </summary>
        /// <typeparam name="T">Related <see cref="EntityBase"/> sub-class.</typeparam>
        /// <param name="destination">List to add to or modify.</param>
        /// <param name="toAddOrUpdate">Instance to add or update new values of.</param>
        /// <param name="includeExternalData"><c>true</c> to copy properties where
        /// the <see cref="ExternalDataAttribute"/> is true.</param>
        public static Unit AddOrUpdate<T>(this IList<T> destination,
            T toAddOrUpdate, bool includeExternalData) where T : EntityBase, IComparable
        {
            // Check if update is necessary i.e. if adding the same state:
            var item = destination.FirstOrDefault(x => x == toAddOrUpdate);
            // Lookup uses ==. A new item is inserted at its sorted position as given, not cloned.
            if (item == null)
            {
                destination.InsertSorted(toAddOrUpdate);
            }
            else
            {
                // Merge new state and sort again:
                toAddOrUpdate.CopyProperties(item, includeExternalData);
                // Only ObservableCollection destinations are re-sorted after the copy; other lists
                // keep their previous order.
                if (destination is ObservableCollection<T> observableCollection)
                    observableCollection.Sort();
            }
            return Unit.Default;
        }

        /// <summary>
        /// Applies a possible edit operation and provides an undo operation. The existing instance in the collection 
        /// will be removed temporarily and restored in the undo operation. If the <paramref name="newItem"/> is not <c>null</c>, 
        /// it will be added to the collection. If the undo operation is called the new instance will be removed afterwards 
        /// the existing item will be added again.
        /// </summary>
        /// <typeparam name="T">Related <see cref="EntityBase"/> sub-class.</typeparam>
        /// <param name="items">Items to add or update new values of.</param>
        /// <param name="existingItemPredicate">Predicate to determine the existing item which will be replaced.</param>
        /// <param name="newItem">The item which should be applied in the collection. Null if the item should be removed.</param>
        /// <param name="afterUpdateAction">Action to do after add, remove or undo operations.</param>
        public static Action ApplyEditTransaction<T>(this IList<T> items, Func<T, bool> existingItemPredicate, 
            T newItem, Action afterUpdateAction = null) where T : EntityBase, IComparable
        {
            // When nothing matches, existingItem is null and the undo only removes newItem.
            var existingItem = items.FirstOrDefault(existingItemPredicate);
            items.Remove(existingItem);

            if (newItem != null)
                items.AddOrUpdate(newItem, includeExternalData: true);
            afterUpdateAction?.Invoke();

            // The undo re-adds existingItem with Add, which appends it at the end rather than at
            // its sorted position.
            return () =>  // Undo operation
            {
                if (newItem != null)
                    items.Remove(newItem);
                if (existingItem != null)
                    items.Add(existingItem);
                afterUpdateAction?.Invoke();
            };
        }

        private static bool ShouldSuspend<T>(IEnumerable<T> source, IList<T> destination, int suspendCount)
        {
            // An ICollection is counted directly; other sequences are enumerated an extra time.
            var sourceCount = source is ICollection<T> collection ? collection.Count : source.Count();
            // The difference between item count indicates performance loss and burden of suspending:
            var difference = Math.Abs(sourceCount - destination.Count);
            // For example, merging 5 items into a list of 40 gives a difference of 35, which is at
            // least 20, so notifications are suspended.
            return difference >= suspendCount;
        }
    }
}
