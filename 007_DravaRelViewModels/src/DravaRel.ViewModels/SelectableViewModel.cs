/*
 * Wraps an item with a selection flag and a selectability flag for list binding. The static
 * helpers create wrappers, select exactly one wrapper in a list, and read back the selected item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using DravaRel.Utils;
using DravaRel.ViewModels.ViewModels;
using Xamarin.Forms.Internals;

namespace DravaRel.ViewModels
{
    public static class SelectableViewModel
    {
        public static SelectableViewModel<T> Create<T>(T item, bool isSelected) where T : class => new SelectableViewModel<T>(item, isSelected);

        public static SelectableViewModel<T> Empty<T>(bool isSelected) where T : class => new SelectableViewModel<T>(null, isSelected);

        /// <summary>
        /// Each wrapper compares itself by reference to the chosen one, so only that wrapper ends
        /// up selected. If the chosen one is not in the list, every wrapper is deselected.
        /// </summary>
        public static void SelectSingle<T>(IList<SelectableViewModel<T>> vms, SelectableViewModel<T> selected)
            where T : class => vms.ForEach(w => w.SetIsSelect(selected));

        /// <summary>
        /// With no selection the result is null. If the selected wrapper has no item, as one made
        /// by Empty does, emptyItem is returned instead.
        /// </summary>
        public static T GetSelectedItem<T>(IList<SelectableViewModel<T>> vms, T emptyItem) where T : class =>
            vms.FirstOrDefault(w => w.IsSelected) is SelectableViewModel<T> selected ? selected.Item ?? emptyItem : null;
    }

    public class SelectableViewModel<T> : ExtendedBindableObject, IDisposable where T : class
    {
        #region Fields

        private bool isSelected;
        private bool isSelectable;

        private readonly CompositeDisposable subscriptions = new CompositeDisposable();

        #endregion

        #region Constructor

        /// <summary>
        /// When an observable is given, its values drive IsSelectable until Dispose ends the
        /// subscription. Without one, IsSelectable stays false.
        /// </summary>
        public SelectableViewModel(T item, bool isSelected, IObservable<bool> selectable = null)
        {
            this.Item = item;
            // Fixed at construction, because Item cannot change afterward.
            this.HasItem = item != null;
            this.IsSelected = isSelected;

            selectable?
                .Subscribe(value =>
                {
                    this.IsSelectable = value;
                })
                .DisposeWith(subscriptions);
        }

        #endregion

        #region Properties

        public T Item { get; }

        public bool HasItem { get; }

        public bool IsSelected
        {
            get => isSelected;
            internal set
            {
                if (isSelected == value) return;
                isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsSelectable
        {
            get => isSelectable;
            set
            {
                if (isSelectable == value) return;
                isSelectable = value;
                OnPropertyChanged(nameof(IsSelectable));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reference equality means two wrappers around equal items still count as different.
        /// </summary>
        public void SetIsSelect(SelectableViewModel<T> other) => IsSelected = ReferenceEquals(this, other);

        public void Dispose() => subscriptions.Dispose();

        #endregion
    }
}
