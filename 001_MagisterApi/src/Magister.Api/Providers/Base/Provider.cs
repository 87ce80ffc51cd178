 /*
  * Serves as the base for providers, keeping a connectivity flag and a helper that saves changed
  * model items. The constructor subscribes to the connectivity plugin's change event and then
  * reads the current state. So IsConnected is set before any derived constructor body runs, and it
  * follows later change events.
  */
 using Plugin.Connectivity;
 using Plugin.Connectivity.Abstractions;
 using System;

namespace Magister.Api.Providers.Base
{
    public class ConnectivityEventArgs : System.EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public abstract class Provider
    {
        #region Public(ReadOnly) Properties

        public bool IsConnected { get; set; }
        public DateTime LastSynchronizedUTC { get; set; }

        #endregion

        #region Public Event Handlers

        void CrossConnectivity_Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (IsConnected != e.IsConnected)
            {
                IsConnected = e.IsConnected;
            }
        }

        #endregion

        #region Public Methods

        public Provider()
        {
            Initialize();
        }

        /// <summary>
        /// Returns true and runs cacheSchrijfActie once when the item was new or changed. Both
        /// flags are cleared either way, so a second call on the same item returns false and writes
        /// nothing, and a null item gives false.
        /// </summary>
        protected virtual bool SetObjectState<K>(K item, Action cacheSchrijfActie) where K : Model.Base.BaseModel
        {
            var saved = false;

            if (item != null)
            {
                saved = item.IsNieuw || item.IsGewijzigd;
                item.IsNieuw = false;
                item.IsGewijzigd = false;
                if (saved)
                {
                    cacheSchrijfActie();
                }
            }
            return saved;
        }

        void Initialize()
        {
            CrossConnectivity.Current.ConnectivityChanged += CrossConnectivity_Current_ConnectivityChanged;
            IsConnected = CrossConnectivity.Current.IsConnected;
        }

        #endregion

    }
}
