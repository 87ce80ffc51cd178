/*
 * Extends ObservableCollection by changing the underlying Items list directly and raising change
 * events itself, so bulk operations give one notification instead of one per item. Most operations
 * raise a Reset plus a Count change. Single removals and replacements raise Remove or Replace
 * events. AddRange in its default mode raises one Add event carrying all new items and their start
 * index. The explicit CheckReentrancy call appears only in AddRange.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Magister.Core.ObservableCollection
{
    public class MagisterObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Unlike AddRange, no "Item[]" change is raised here, only Reset and Count.
        /// </summary>
        public void CleanUp()
        {
            this.Items.Clear();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
        }

        /// <summary>
        /// One item still raises Reset rather than Add, so bound views rebuild fully.
        /// </summary>
        public void AddObject(T rObject)
        {
            this.Items.Add(rObject);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
        }

        public void AddRange(IEnumerable<T> collection, NotifyCollectionChangedAction notificationMode = NotifyCollectionChangedAction.Add)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            // As ObservableCollection defines it, this throws InvalidOperationException when
            // called from inside a CollectionChanged handler while more than one handler is
            // attached.
            CheckReentrancy();

            // Reset mode enumerates the source once and builds no change list, because a Reset
            // event carries no items.
            if (notificationMode == NotifyCollectionChangedAction.Reset)
            {
                foreach (T obj in collection)
                {
                    this.Items.Add(obj);
                }

                OnPropertyChanged(new PropertyChangedEventArgs("Count"));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

                return;
            }

            // The start index is taken before adding. For example, with 3 existing items and 2 new
            // ones, the Add event carries those 2 items at index 3.
            int startIndex = this.Count;
            // The items are put in a list so that the source is enumerated only once and the same
            // items appear in the event. An empty source still raises an Add event with an empty
            // list.
            var changedItems = collection.ToList();
            foreach (var obj in changedItems)
            {
                this.Items.Add(obj);
            }

            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, changedItems, startIndex));
        }

        public void RemoveObjectByFunc(Func<T, bool> predicate)
        {
            if (predicate == null)
                throw new ArgumentNullException("predicate");

            // Only the first match is removed. When nothing matches, FirstOrDefault gives default,
            // and RemoveObject ignores it when it is null.
            var rObject = this.Items.FirstOrDefault(predicate);
            RemoveObject(rObject);
        }

        public void RemoveObjectById(Func<T, bool> predicate)
        {
            if (predicate == null)
                throw new ArgumentNullException("predicate");

            // Works the same as RemoveObjectByFunc.
            var rObject = this.Items.FirstOrDefault(predicate);
            RemoveObject(rObject);
        }

        /// <summary>
        /// Replace a object in the list with another object
        /// </summary>
        /// <param name="predicate">The where() it should be from</param>
        /// <param name="nObject">The value it needs to replace by</param>
        public void ReplaceObjectById(Func<T, bool> predicate, T nObject)
        {
            if (predicate == null)
                throw new ArgumentNullException("predicate");

            // Only the first match is replaced.
            var oObject = this.Items.FirstOrDefault(predicate);
            ReplaceObject(oObject, nObject);
        }

        public void ReplaceObjectByFunc(Func<T, bool> predicate, T nObject)
        {
            if (predicate == null)
                throw new ArgumentNullException("predicate");

            var oObject = this.Items.FirstOrDefault(predicate);
            ReplaceObject(oObject, nObject);
        }

        /// <summary>
        /// OrderBy is stable, so items with equal keys keep their relative order. For example,
        /// [3,1,2] becomes [1,2,3] with a Reset, and an already sorted list raises nothing.
        /// </summary>
        public void Sort<TKey>(Func<T, TKey> func)
        {
            var items = this.Items.OrderBy(func).ToList();
            // The default equality of T decides whether the order changed.
            if (!items.SequenceEqual(this))
            {
                this.Items.Clear();
                foreach (var item in items)
                {
                    this.Items.Add(item);
                }

                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            }
        }

        /// <summary>
        /// Raises Reset and Count without changing anything, so views rebind after items were
        /// changed in place.
        /// </summary>
        public void Refresh()
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
        }

        public void RemoveRange(IEnumerable<T> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            // An empty input raises no events. Each item removes its first equal occurrence, and
            // items not in the list are skipped.
            if (collection.Any())
            {
                foreach (var item in collection)
                {
                    this.Items.Remove(item);
                }

                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            }
        }

        /// <summary>
        /// This does not replace a single entry. It clears the whole collection and leaves only
        /// this item.
        /// </summary>
        public void Replace(T item)
        {
            ReplaceRange(new T[] { item });
        }

        public void ReplaceRange(IEnumerable<T> collection)
        {
            if (collection == null)
                throw new ArgumentNullException("collection");

            // ObservableCollection's ClearItems raises its own Reset and Count notifications, so
            // listeners then see a second Reset from AddRange.
            base.ClearItems();
            AddRange(collection, NotifyCollectionChangedAction.Reset);
        }

        private void RemoveObject(T rObject)
        {
            // Null means no match was found, and nothing is changed or raised.
            if (rObject != null)
            {
                this.Items.Remove(rObject);
                // The Remove event carries no index.
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, rObject));
                OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            }
        }

        private void ReplaceObject(T oObject, T nObject)
        {
            if (oObject != null)
            {
                // IndexOf returns -1 when the object is no longer in Items, and then nothing is
                // raised.
                var i = this.Items.IndexOf(oObject);

                if (i != -1)
                {
                    // A null new object turns the replace into a removal. For example, replacing
                    // index 2 with null raises a Remove event for index 2.
                    if (nObject != null)
                    {
                        this.Items[i] = nObject;
                    }
                    else
                    {
                        this.Items.Remove(oObject);
                    }

                    OnCollectionChanged(nObject != null
                        ? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, nObject, oObject, i)
                        : new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oObject, i));
                    OnPropertyChanged(new PropertyChangedEventArgs("Count"));
                }
            }
        }
    }
}
