// Stand-in for the telephony module service's NAT type test (a STUN exchange from the XCC's
// satellite): run from this machine. Error when the server name cannot be resolved, Blocked when it
// takes no TCP connection, OpenInternet when the server is this machine or this machine has a public
// IPv4 address, BehindNat otherwise.
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using CALBEREL.Atlas.Net;
using CALBEREL.Atlas.StunTurn;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// The NAT type test (register with ATObjectFactory as IATTModuleService).
    /// </summary>
    public class NatTypeTestService : IATTModuleService
    {
        /// <inheritdoc/>
        public NatTypeTestResult ExecuteNatTypeTest(string a_stunServerUrl, int a_stunServerPort, ATGuid a_satelliteGuid)
        {
            string l_host = (a_stunServerUrl ?? string.Empty).Trim();
            if (ATUri.TryParse(l_host, out ATUri l_uri))
            {
                l_host = l_uri.Host;
            }
            IPAddress[] l_server;
            try
            {
                l_server = l_host.Length == 0 ? new IPAddress[0] : Dns.GetHostAddresses(l_host);
            }
            catch (Exception)
            {
                l_server = new IPAddress[0];
            }
            if (l_server.Length == 0)
            {
                return NatTypeTestResult.Error;
            }
            if (!TcpProbe.CanConnect(l_host, a_stunServerPort))
            {
                return NatTypeTestResult.Blocked;
            }
            IPAddress[] l_local = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(a => a.Address).ToArray();
            if (l_server.Any(s => IPAddress.IsLoopback(s) || l_local.Contains(s)) || l_local.Any(IsPublicIPv4))
            {
                return NatTypeTestResult.OpenInternet;
            }
            return NatTypeTestResult.BehindNat;
        }

        private static bool IsPublicIPv4(IPAddress a_address)
        {
            if (a_address.AddressFamily != AddressFamily.InterNetwork || IPAddress.IsLoopback(a_address))
            {
                return false;
            }
            byte[] b = a_address.GetAddressBytes();
            return !(b[0] == 10 || (b[0] == 172 && b[1] >= 16 && b[1] <= 31) || (b[0] == 192 && b[1] == 168) || (b[0] == 169 && b[1] == 254) || (b[0] == 100 && b[1] >= 64 && b[1] <= 127));
        }
    }
}
