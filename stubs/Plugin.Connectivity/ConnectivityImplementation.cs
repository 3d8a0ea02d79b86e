// Stand-in for package Xam.Plugin.Connectivity: the device's network state, a flag the device flips.
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity
{
    /// <summary>
    /// Connected until the device sets IsConnected to false; each change raises ConnectivityChanged.
    /// </summary>
    public class ConnectivityImplementation : IConnectivity
    {
        private volatile bool isConnected = true;

        public event ConnectivityChangedEventHandler ConnectivityChanged;

        public bool IsConnected
        {
            get => isConnected;
            set
            {
                if (isConnected == value)
                    return;

                isConnected = value;
                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = value });
            }
        }
    }
}
