// Stand-in helper for the outside hosts of this area (edge server, web proxy, STUN/TURN servers):
// whether a host and port take a TCP connection from this machine within a time limit.
using System;
using System.Net.Sockets;
using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Net
{
    /// <summary>
    /// Tries a TCP connection (time limit: setting "Network.ProbeTimeoutMs", default 2000).
    /// </summary>
    internal static class TcpProbe
    {
        /// <summary>
        /// True when host:port takes a TCP connection; false for an empty host, a port out of range,
        /// an unknown name or no answer.
        /// </summary>
        public static bool CanConnect(string a_host, int a_port)
        {
            if (string.IsNullOrWhiteSpace(a_host) || a_port < 1 || a_port > 65535)
            {
                return false;
            }
            try
            {
                using (var l_client = new TcpClient())
                {
                    return l_client.ConnectAsync(a_host.Trim(), a_port).Wait(ATConfigFile.GetInt("Network.ProbeTimeoutMs", 2000)) && l_client.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
