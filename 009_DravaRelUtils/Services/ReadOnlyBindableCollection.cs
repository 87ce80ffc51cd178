using System;
using System.Collections.ObjectModel;
using DynamicData;
using DynamicData.Binding;

namespace DravaRel.Utils.Services
{
    public class ReadOnlyBindableCollection<T> : ReadOnlyObservableCollection<T>
    {
        private readonly ObservableCollection<T> source;

        public ReadOnlyBindableCollection(ObservableCollection<T> source) : base(source)
        {
            this.source = source ?? throw new ArgumentNullException(nameof(source));
        }

        public IObservable<IChangeSet<T>> ToObservableChangeSet() => source.ToObservableChangeSet();
    }
}
