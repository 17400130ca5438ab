// Stand-in for Plugin.DeviceInfo (Acr): the network address of this machine.
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Plugin.DeviceInfo
{
    /// <summary>
    /// Reports this machine's first non-loopback IPv4 address, else the loopback address.
    /// </summary>
    public static class CrossDevice
    {
        public static INetwork Network { get; } = new Network();
    }

    public interface INetwork
    {
        string IpAddress { get; }
    }

    class Network : INetwork
    {
        public string IpAddress
        {
            get
            {
                try
                {
                    var address = Dns.GetHostAddresses(Dns.GetHostName())
                        .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
                    return (address ?? IPAddress.Loopback).ToString();
                }
                catch (SocketException)
                {
                    return IPAddress.Loopback.ToString();
                }
            }
        }
    }
}
