// Stand-in for the Xam.Plugin.Connectivity package: the network state, read from the phone.
namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityImplementation
    {
        public bool IsConnected => Stubs.Phone.IsConnected;
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static Abstractions.ConnectivityImplementation Current { get; } = new Abstractions.ConnectivityImplementation();
    }
}
