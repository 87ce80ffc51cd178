/*
 * Event arguments that report a connection state through the settable IsConnected flag.
 */
namespace Magister.Api.EventArgs
{
    public class ConnectionEventArgs : System.EventArgs
    {
        public bool IsConnected { get; set; }
    }
}
