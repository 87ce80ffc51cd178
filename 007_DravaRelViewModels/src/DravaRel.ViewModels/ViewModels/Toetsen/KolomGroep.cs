using System;
using System.Collections.ObjectModel;
using DynamicData;
using DynamicData.Binding;

namespace DravaRel.ViewModels.ViewModels.Toetsen
{
    /// <summary>
    /// Read-only view of one group's columns, kept sorted by Volgnummer for as long as the
    /// subscription lives.
    /// </summary>
    public class KolomGroep : ReadOnlyObservableCollection<KolomViewModel>, IDisposable
    {
        private IDisposable disposable;

        private KolomGroep(bool hasBeoordelingen, ObservableCollection<KolomViewModel> kolommen, IDisposable disposable)
            : base(kolommen)
        {
            this.disposable = disposable;
            HasBeoordelingen = hasBeoordelingen;
        }

        public bool HasBeoordelingen { get; }

        public static KolomGroep FromGroup(IGroup<KolomViewModel, int, bool> kolomGrouping)
        {
            var collection = new ObservableCollectionExtended<KolomViewModel>();

            // This subscription keeps the collection in step with the group's cache until Dispose.
            var disposable = kolomGrouping.Cache.Connect()
                .Sort(SortExpressionComparer<KolomViewModel>.Ascending(k => k.Kolom.Volgnummer))
                .Bind(collection)
                .Subscribe();

            return new KolomGroep(kolomGrouping.Key, collection, disposable);
        }

        public void Dispose()
        {
            disposable?.Dispose();
            // Clearing the field makes a repeated Dispose do nothing.
            disposable = null;
        }
    }
}
