// Stand-in for the Xam.Plugin.Connectivity package, which no registry serves here: only the members this app calls.
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static bool IsSupported => true;

        public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
    }

    public class ConnectivityImplementation
    {
        // Whether this machine has a network interface that is up, loopback included; never while the DEVICE_NETWORK
        // setting is "off" (the host's `network off`). Read on every access.
        public bool IsConnected => Environment.GetEnvironmentVariable("DEVICE_NETWORK") != "off" &&
            NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up);
    }
}
