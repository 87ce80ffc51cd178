/*
 * Reports whether the device has a network connection and raises PropertyChanged for IsConnected
 * when it changes. Before Subscribe, and again after Unsubscribe, each read of IsConnected asks
 * the connectivity plugin directly. While subscribed, the value comes from a field that the
 * plugin's ConnectivityChanged event keeps current. Both flags are read and written under one
 * lock.
 */
using System;
using System.ComponentModel;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

namespace DravaRel.Utils.Services
{
    public interface IConnectivity : INotifyPropertyChanged
    {
        bool IsConnected { get; }
    }

    public class Connectivity : IConnectivity
    {
        private readonly object padlock = new object();
        private bool subscribed;
        private bool isConnected;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsConnected
        {
            get
            {
                lock (padlock)
                {
                    return subscribed ? isConnected : CrossConnectivity.Current.IsConnected;
                }
            }
        }

        public void Subscribe()
        {
            lock (padlock)
            {
                if (subscribed)
                {
                    return;
                }
                // Reads the current state before hooking the event, so the stored value is right
                // even if no change ever arrives.
                isConnected = CrossConnectivity.Current.IsConnected;
                CrossConnectivity.Current.ConnectivityChanged += OnConnectivityChanged;
                subscribed = true;
            }
        }

        public void Unsubscribe()
        {
            lock (padlock)
            {
                if (!subscribed)
                {
                    return;
                }
                CrossConnectivity.Current.ConnectivityChanged -= OnConnectivityChanged;
                subscribed = false;
            }
        }

        private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            lock (padlock)
            {
                isConnected = e.IsConnected;
            }
            // Raised after the lock is released, so handlers never run while it is held.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsConnected)));
        }
    }
}
