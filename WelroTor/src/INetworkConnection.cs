/*
 * Platform contract for connectivity, with a connected flag and a check method.
 */
namespace WelroTor
{
    public interface INetworkConnection
    {
        bool IsConnected { get; }
        void CheckNetworkConnection();
    }
}
