/*
 * Generic base for view models that show a list of models. It holds the collection and a selected
 * item, derives a last-synchronized time from the items, and decides whether to reload based on
 * the age of the oldest item. Setting Collection also announces LastSynchronized, because that
 * value is computed from the items. Setting SelectedObject calls the SelectedObjectChanged hook
 * after its notification.
 */
using System;
using System.Linq;
using Magister.Core.ObservableCollection;
using Magister.Api.Model.Base;
using Magister.Api.Extensions;

namespace Magister.Core.ViewModels.Base
{
    public abstract class ViewModelCollection<T> : ViewModel, IViewModel<T> where T : BaseModel
    {
        private MagisterObservableCollection<T> _collection;
        public MagisterObservableCollection<T> Collection
        {
            get { return _collection; }

            set
            {
                if (Equals(Collection, value))
                    return;


                _collection = value;

                RaisePropertyChanged(nameof(LastSynchronized));
                RaisePropertyChanged(nameof(Collection));
            }
        }


        private T _selectedObject;
        public T SelectedObject
        {
            get { return _selectedObject; }
            set
            {
                if (Equals(_selectedObject, value))
                    return;

                _selectedObject = value;
                RaisePropertyChanged(nameof(SelectedObject));
                SelectedObjectChanged();
            }
        }


        public override DateTime LastSynchronized
        {
            get
            {
                // While refreshing, the current time is reported. An empty list reports the
                // current time when online and DateTime.MinValue when offline. Otherwise the
                // oldest item's time is reported, so the view shows the stalest entry.
                if (IsRefreshing)
                    return DateTime.Now;

                if (!Collection.Any())
                {
                    return IsConnected
                        ? DateTime.Now
                        : DateTime.MinValue;
                }

                return Collection.Min(item => item.LastSynchronized);
            }
        }

        public ViewModelCollection()
        {
            Collection = new MagisterObservableCollection<T>();
        }

        /// <summary>
        /// Offline never refreshes, and an empty list always does. Otherwise the oldest item
        /// decides. Example: with refreshTimeout 5 and the oldest item synced at 10:00, a check at
        /// 10:04 returns false and a check at 10:05 returns true.
        /// </summary>
        protected virtual bool ShouldRefresh()
        {
            if (!IsConnected)
            {
                return false;
            }
            if (Collection.Count == 0)
            {
                return true;
            }

            var oldestItem = Collection.Min(min => min.LastSynchronized);

            return oldestItem.AddMinutes(refreshTimeout) <= DateTime.Now;
        }

        protected virtual void Refresh()
        {
            GetDataExternalAsync();
        }
    }
}
