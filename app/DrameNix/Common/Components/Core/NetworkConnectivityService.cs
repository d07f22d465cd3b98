// Stands in for the network connectivity service that CommonModule registers for INetworkConnectivityService:
// written from its interface and callers, on System.Net.NetworkInformation.
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace DrameNix.Common.Components.Core
{
    /// <summary>
    /// Watches the machine's network interfaces and reports wired, wireless or no connection.
    /// </summary>
    public class NetworkConnectivityService : INetworkConnectivityService
    {
        public event Action InternetAvailable;
        public event Action<InternetConnectionChangesEventArgs> WiredInternetAvailable;
        public event Action<InternetConnectionChangesEventArgs> WirelessInternetAvailable;
        public event Action NoInternetConnection;

        public NetworkConnectivityService()
        {
            // NetworkChange is static, so these subscriptions keep this instance reachable and
            // probing until Dispose removes them; the handlers run on whatever thread
            // NetworkChange raises its events on.
            NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
            NetworkChange.NetworkAddressChanged += OnNetworkAddressChanged;
        }

        public bool IsNetworkAvailable()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// One probe can raise several events in a row: InternetAvailable first, then the wired
        /// event, the wireless event or both, each for the first matching interface only.
        /// </summary>
        public void ProbeInternetConnection()
        {
            // An interface counts only when it is Up and is neither loopback nor a tunnel, so a
            // machine with only its loopback adapter up reports NoInternetConnection.
            var up = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up
                            && n.NetworkInterfaceType != NetworkInterfaceType.Loopback
                            && n.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                .ToList();

            if (!up.Any())
            {
                NoInternetConnection?.Invoke();
                return;
            }

            InternetAvailable?.Invoke();

            // Every up interface type except Wireless80211 counts as wired here, Ethernet or
            // otherwise, and it too reports a fixed strength of 100.
            var wired = up.FirstOrDefault(n => n.NetworkInterfaceType != NetworkInterfaceType.Wireless80211);
            if (wired != null)
            {
                WiredInternetAvailable?.Invoke(new InternetConnectionChangesEventArgs(wired.Name, 100));
            }

            // The interfaces tell no signal strength, so a wireless link that is up reports full strength.
            var wireless = up.FirstOrDefault(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211);
            if (wireless != null)
            {
                WirelessInternetAvailable?.Invoke(new InternetConnectionChangesEventArgs(wireless.Name, 100));
            }
        }

        private void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            ProbeInternetConnection();
        }

        private void OnNetworkAddressChanged(object sender, EventArgs e)
        {
            ProbeInternetConnection();
        }

        /// <summary>
        /// Removes both static handlers; without this, later address or availability changes would
        /// still probe and raise events on this instance.
        /// </summary>
        public void Dispose()
        {
            NetworkChange.NetworkAvailabilityChanged -= OnNetworkAvailabilityChanged;
            NetworkChange.NetworkAddressChanged -= OnNetworkAddressChanged;
        }
    }
}
