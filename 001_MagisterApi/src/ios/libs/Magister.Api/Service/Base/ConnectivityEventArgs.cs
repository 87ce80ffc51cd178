using System;

namespace Magister.Api.Service.Base
{
    public class ConnectivityEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }
}
