/*
 * Generic base for view models that show a single model. It holds the selected object, takes the
 * last-synchronized time from it, and decides whether a given object is stale. Changing
 * SelectedObject announces LastSynchronized before SelectedObject and then calls the
 * SelectedObjectChanged hook.
 */
using System;

using Magister.Core.ObservableCollection;
using Magister.Api.Model.Base;
using Magister.Api.Extensions;

namespace Magister.Core.ViewModels.Base
{
    public abstract class ViewModelDetail<T> : ViewModel, IViewModel<T> where T : BaseModel
    {

        public override DateTime LastSynchronized
        {
            get
            {
                // With no selected object, the current time is reported when online and
                // DateTime.MinValue when offline.
                var obj = SelectedObject as BaseModel;
                if (obj == null)
                {
                    return IsConnected
                        ? DateTime.Now
                        : DateTime.MinValue;
                }

                return obj.LastSynchronized;
            }
        }

        public ViewModelDetail()
        {
            SelectedObject = default(T);
        }

        private T _selectedObject;
        public T SelectedObject
        {
            get { return _selectedObject; }
            set
            {
                if (Equals(_selectedObject, value)) return;
                {
                    _selectedObject = value;
                    RaisePropertyChanged(nameof(LastSynchronized));
                    RaisePropertyChanged(nameof(SelectedObject));
                    SelectedObjectChanged();
                }
            }
        }
        
        /// <summary>
        /// Offline never refreshes, and a null object always refreshes when online. Otherwise the
        /// object is stale once refreshTimeout minutes have passed since its LastSynchronized.
        /// </summary>
        protected bool ShouldRefresh<V>(V obj) where V : BaseModel
        {
            if (!IsConnected)
                return false;

            if (obj == null)
                return true;

            return obj.LastSynchronized.AddMinutes(refreshTimeout) <= DateTime.Now;

        }
    }
}
