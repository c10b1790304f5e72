// Stand-in for the mobile certificate server that issues the MXP certificates: its version comes
// from the setting "MXP.CertServerVersion"; a web proxy, when given, must be well formed and take a
// TCP connection.
using System;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Net;

namespace CALBEREL.Atlas.Telephony.Config.MXP
{
    /// <summary>
    /// The certificate server, reached directly or through a web proxy.
    /// </summary>
    internal static class MXPCertificateServer
    {
        /// <summary>
        /// The server's version; throws when the proxy settings are incomplete or the proxy cannot be reached.
        /// </summary>
        public static Version GetVersion(string a_proxyHost, int a_proxyPort, bool a_authenticationEnabled, string a_authenticationMode, string a_authenticationUser, string a_authenticationPassword)
        {
            if (!string.IsNullOrWhiteSpace(a_proxyHost))
            {
                if (a_proxyPort < 1 || a_proxyPort > 65535)
                {
                    throw new Exception($"The web proxy port {a_proxyPort} is not valid.");
                }
                if (a_authenticationEnabled && (string.IsNullOrWhiteSpace(a_authenticationMode) || string.IsNullOrWhiteSpace(a_authenticationUser)))
                {
                    throw new Exception("The web proxy authentication needs a mode and a user name.");
                }
                if (!TcpProbe.CanConnect(a_proxyHost, a_proxyPort))
                {
                    throw new Exception($"The web proxy {a_proxyHost.Trim()}:{a_proxyPort} cannot be reached.");
                }
            }
            return Version.Parse(ATConfigFile.GetValue("MXP.CertServerVersion", "1.0.0"));
        }
    }
}
