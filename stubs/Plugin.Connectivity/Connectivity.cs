// Stand-in for Plugin.Connectivity (not served by the registry): IsConnected asks the machine's
// network interfaces, and ConnectivityChanged is raised when the operating system reports that
// network availability changed.
using System;
using System.Net.NetworkInformation;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
    }

    /// <summary>
    /// Only IsConnected and ConnectivityChanged are offered here; Plugin.Connectivity also has
    /// ConnectionTypes, Bandwidths and the IsReachable checks, which code built on this stub cannot
    /// call.
    /// </summary>
    public class ConnectivityImplementation
    {
        EventHandler<ConnectivityChangedEventArgs> _changed;

        public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                lock (this)
                {
                    if (_changed == null)
                    {
                        NetworkChange.NetworkAvailabilityChanged += OnAvailabilityChanged;
                    }
                    _changed += value;
                }
            }
            remove
            {
                lock (this)
                {
                    _changed -= value;
                    if (_changed == null)
                    {
                        NetworkChange.NetworkAvailabilityChanged -= OnAvailabilityChanged;
                    }
                }
            }
        }

        void OnAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            _changed?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = e.IsAvailable });
        }
    }
}
