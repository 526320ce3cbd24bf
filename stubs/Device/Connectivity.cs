// Stand-in for the Xam.Plugin.Connectivity package, which no registry serves here: only the members this app calls.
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
        // Whether this machine has a network interface that is up, loopback included.
        public bool IsConnected =>
            NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up);
    }
}
