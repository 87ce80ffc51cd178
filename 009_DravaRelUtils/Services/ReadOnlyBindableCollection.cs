/*
 * Wraps an ObservableCollection as read-only and raises PropertyChanged for BindableProperty on
 * each change of the source. ToObservableChangeSet exposes the same source's changes as a
 * DynamicData change stream.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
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
            source.CollectionChanged += (sender, e) => OnPropertyChanged(new PropertyChangedEventArgs(nameof(BindableProperty)));
        }

        /// <summary>The collection itself, for a binding that must be evaluated again when the collection changes.</summary>
        public ReadOnlyBindableCollection<T> BindableProperty => this;

        public IObservable<IChangeSet<T>> ToObservableChangeSet() => source.ToObservableChangeSet();
    }
}
