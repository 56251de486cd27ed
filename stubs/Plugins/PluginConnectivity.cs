// Stands in for the Plugin.Connectivity package (CrossConnectivity): asks the machine's network interfaces.
// Env CALTARIX_OFFLINE=1 turns the phone's network off (airplane mode): IsConnected is then false.
using System;
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
    }

    public class ConnectivityImplementation
    {
        public bool IsConnected
        {
            get
            {
                return Environment.GetEnvironmentVariable("CALTARIX_OFFLINE") != "1"
                    && NetworkInterface.GetIsNetworkAvailable();
            }
        }
    }
}
