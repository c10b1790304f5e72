// Stand-in for asking a STUN/TURN server for an answer: a server counts as reachable when its host
// and port take a TCP connection from this machine.
using CALBEREL.Atlas.Net;

namespace CALBEREL.Atlas.StunTurn
{
    /// <summary>
    /// Reachability of a STUN/TURN server.
    /// </summary>
    internal static class StunTurnReachability
    {
        /// <summary>
        /// True when the server answers; false for none or an unknown host.
        /// </summary>
        public static bool IsReachable(ATUri a_uri)
        {
            return a_uri != null && TcpProbe.CanConnect(a_uri.Host, a_uri.Port);
        }
    }
}
