using System;
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using DravaRel.Models.Entities.Cijfers;
using DynamicData;
using DynamicData.Binding;

namespace DravaRel.ViewModels
{
    /// <summary>
    /// Represents the group of toetsen for one day
    /// </summary>
    public class ToetsenGroep : ReadOnlyObservableCollection<Toets>, IDisposable
    {
        private IDisposable? disposable;

        /// <summary>
        /// The base wraps toetsen without copying, so updates bound into it show through this
        /// read-only view.
        /// </summary>
        internal ToetsenGroep(DateTime day, ObservableCollection<Toets> toetsen, IDisposable disposable) : base(toetsen)
        {
            this.disposable = disposable;
            Day = day;
        }

        ~ToetsenGroep()
        {
            // With false, nothing is released here; only an explicit Dispose ends the
            // subscription.
            Dispose(false);
        }

        /// <summary>
        /// Gets the day of this group.
        /// </summary>
        public DateTime Day { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToetsenGroep"/> class.
        /// </summary>
        /// <param name="toetsGrouping">The toets grouping.</param>
        /// <returns>A new instance of ToetsenGroep</returns>
        public static ToetsenGroep FromGroup(IGroup<Toets, int, DateTime> toetsGrouping)
        {
            var collection = new ObservableCollectionExtended<Toets>();

            // Ascending by AfnameOp, kept live as the group's cache changes. The returned handle
            // is the only way to stop these updates, so ownership passes to the new group.
            var disposable = toetsGrouping.Cache.Connect()
                .Sort(SortExpressionComparer<Toets>.Ascending(t => t.AfnameOp))
                .Bind(collection)
                .Subscribe();

            return new ToetsenGroep(toetsGrouping.Key, collection, disposable);
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (disposable is not null)
                {
                    disposable.Dispose();
                    // Clearing the field makes repeated Dispose calls do nothing.
                    disposable = null;
                }
            }
        }
    }
}
