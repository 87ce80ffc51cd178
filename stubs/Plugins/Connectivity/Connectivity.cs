// Stand-in for Plugin.Connectivity (Xam.Plugin.Connectivity; not served): connected unless the host switches
// Plugins.PhoneState.IsConnected off; the switch raises ConnectivityChanged. Remote reachability follows the switch.
using System;
using System.Threading.Tasks;
using Plugins;

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    public interface IConnectivity
    {
        bool IsConnected { get; }
        event ConnectivityChangedEventHandler ConnectivityChanged;
        Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000);
    }
}

namespace Plugin.Connectivity
{
    using Plugin.Connectivity.Abstractions;

    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new StandInConnectivity();

        private sealed class StandInConnectivity : IConnectivity
        {
            public StandInConnectivity() =>
                PhoneState.ConnectivityChanged += (sender, connected) =>
                    ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = connected });

            public bool IsConnected => PhoneState.IsConnected;

            public event ConnectivityChangedEventHandler ConnectivityChanged;

            /// <summary>
            /// host, port and msTimeout are ignored and no connection is tried, unlike the plugin,
            /// which probes the given host.
            /// </summary>
            public Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000) => Task.FromResult(PhoneState.IsConnected);
        }
    }
}
