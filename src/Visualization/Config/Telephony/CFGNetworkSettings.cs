using System.Collections.Generic;
using System.Linq;
using System.Net;
using CALBEREL.Atlas.Telephony;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// What the network settings action does besides saving the servers.
    /// </summary>
    public enum NetworkSettingsActionType
    {
        /// <summary>Save the changed STUN and TURN servers.</summary>
        Save,
        /// <summary>Run the NAT type test.</summary>
        NatTypeTest,
        /// <summary>Ask the XCC for its external address.</summary>
        GetExternalXccIP,
        /// <summary>Set the XCC's public address (no effect).</summary>
        SetXccPublicIp,
        /// <summary>Get the XCC's public address (no effect).</summary>
        GetXccPublicIp
    }

    /// <summary>
    /// The network settings: STUN and TURN servers, the NAT type test and the XCC's external address.
    /// </summary>
    public class CFGNetworkSettings : ATVisualParamObject
    {
        /// <summary>What to do.</summary>
        public NetworkSettingsActionType ActionType { get; set; }

        /// <summary>The error text of the last lookup.</summary>
        public string ActionResult { get; set; } = string.Empty;

        /// <summary>The XCC's external address.</summary>
        public IPAddress ExternalXccIP { get; set; }

        /// <summary>The NAT type test's outcome.</summary>
        public NatTypeTestResult NatTypeTestResult { get; set; }

        /// <summary>The STUN server for the NAT type test and the address lookup.</summary>
        public string NatTypeTestStunServerUrl { get; set; } = string.Empty;

        /// <summary>Its port.</summary>
        public int NatTypeTestStunServerPort { get; set; } = 3478;

        /// <summary>The STUN servers.</summary>
        public List<CFGStunTurnServer> StunServers { get; set; } = new List<CFGStunTurnServer>();

        /// <summary>The TURN servers and provider relays.</summary>
        public List<CFGStunTurnServer> TurnServers { get; set; } = new List<CFGStunTurnServer>();

        /// <summary>All servers with their state (status view).</summary>
        public List<CFGStunTurnServer> AllStunTurnServers { get; set; } = new List<CFGStunTurnServer>();

        /// <summary>
        /// Starts change tracking here and on every server row, so that saving skips unchanged rows
        /// (rows added later count as changed).
        /// </summary>
        public new void AddChangeListener()
        {
            base.AddChangeListener();
            foreach (CFGStunTurnServer l_server in StunServers.Concat(TurnServers).Concat(AllStunTurnServers))
            {
                l_server.AddChangeListener();
            }
        }
    }
}
