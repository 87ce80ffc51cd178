/*
 * Carries the connection state that Service passes to OnConnectionChanged subscribers.
 */
using System;

namespace Magister.Api.Service.Base
{
    public class ConnectivityEventArgs : System.EventArgs
    {
        public bool IsConnected { get; set; }
    }
}
