using System;
using System.Collections.ObjectModel;
using System.Linq;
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

        public string StringJoin(Func<T, string> selector, string separator = ", ")
            => string.Join(separator, this.Select(selector).Where(s => !string.IsNullOrWhiteSpace(s)));
    }
}
