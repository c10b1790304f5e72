using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace CALBEREL.Atlas.Net
{
    /// <summary>
    /// Addresses of this machine.
    /// </summary>
    public static class ATIPServices
    {
        /// <summary>
        /// The first IPv4 address of an interface that is up, other than loopback; the loopback
        /// address when there is none.
        /// </summary>
        public static IPAddress FirstLocalIP_v4
        {
            get
            {
                return NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(a => a.Address)
                    .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a)) ?? IPAddress.Loopback;
            }
        }
    }
}
