// Stand-in for the edge server (MXP proxy) in front of the mobile PBX: it counts as reached when the
// given host and port take a TCP connection; its version comes from the setting "MXP.EdgeServerVersion".
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Net;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// The edge server check (Config.Base.Server.EdgeServerService).
    /// </summary>
    public class EdgeServerService : IATTEdgeServerService
    {
        /// <inheritdoc/>
        public ATTEdgeServerInfo CheckConnectionAndGetInfos(string a_host, int a_port)
        {
            bool l_reached = TcpProbe.CanConnect(a_host, a_port);
            return new ATTEdgeServerInfo
            {
                IsError = !l_reached,
                IsWarning = false,
                MXPPbxAssemblyVersion = l_reached ? ATConfigFile.GetValue("MXP.EdgeServerVersion", "1.0.0.0") : string.Empty
            };
        }
    }
}
