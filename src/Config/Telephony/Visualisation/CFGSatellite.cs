using System.Collections.Generic;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Config.Telephony.Visualisation
{
    /// <summary>
    /// Parameter object of a satellite: the form for a new one and the data shown for an existing
    /// one.
    /// </summary>
    public class CFGSatellite : ATVisualParamObject
    {
        /// <summary>
        /// State as the UI groups it.
        /// </summary>
        public enum CFGSatelliteState
        {
            Unknown,
            Running,
            PBX_Stopped,
            Updating,
            Error
        }

        /// <summary>
        /// ID of the satellite.
        /// </summary>
        public ATGuid Guid { get; set; }

        /// <summary>
        /// Display name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Free description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// IP address of the satellite.
        /// </summary>
        public string Host { get; set; }

        /// <summary>
        /// Port of the satellite.
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Kind of satellite.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Root password used to assign a new satellite.
        /// </summary>
        public string RootPassword { get; set; }

        /// <summary>
        /// The root password typed a second time.
        /// </summary>
        public string RootPasswordRepeated { get; set; }

        /// <summary>
        /// State as the UI groups it.
        /// </summary>
        public CFGSatelliteState State { get; set; }

        /// <summary>
        /// Name of the satellite manager's state.
        /// </summary>
        public string StateName { get; set; }

        /// <summary>
        /// Icon of the state.
        /// </summary>
        public string StateImage { get; set; }

        /// <summary>
        /// Text of the last state change.
        /// </summary>
        public string StateMessage { get; set; }

        /// <summary>
        /// Hint shown beside the state.
        /// </summary>
        public string StateDescription { get; set; }

        /// <summary>
        /// Whether the server reaches the satellite.
        /// </summary>
        public bool IsConnected { get; set; }

        /// <summary>
        /// Whether the satellite's monitoring is switched on.
        /// </summary>
        public bool IsMonitoringActive { get; set; }

        /// <summary>
        /// IDs of the actions the current state allows.
        /// </summary>
        public List<string> ValidActionsInCurrentState { get; set; } = new List<string>();

        /// <summary>
        /// Time server the satellite uses.
        /// </summary>
        public string NtpServer { get; set; }

        /// <summary>
        /// Version of the bridge on the satellite.
        /// </summary>
        public string BridgeVersion { get; set; }

        /// <summary>
        /// Version of the satellite software.
        /// </summary>
        public string SatelliteVersion { get; set; }

        /// <summary>
        /// The satellite's network interfaces.
        /// </summary>
        public List<CFGSatelliteNetworkInterface> NetworkInterfaces { get; set; } = new List<CFGSatelliteNetworkInterface>();
    }

    /// <summary>
    /// A network interface of a satellite as shown in the UI.
    /// </summary>
    public class CFGSatelliteNetworkInterface
    {
        /// <summary>
        /// IPv4 address of the interface.
        /// </summary>
        public string IpV4 { get; set; }

        /// <summary>
        /// Interface name.
        /// </summary>
        public string Name { get; set; }
    }
}
