using System.Collections.Generic;

namespace CALBEREL.Atlas.Telephony.Config.ATTConfigPBX
{
    /// <summary>
    /// Settings of the internal softswitch: satellite it runs on, RTP port range, hole punching, call controller ACLs, trace adapters; host and port are the PBX's.
    /// </summary>
    public class FreeSwitch : ATTConfigPBXBase
    {
        private static readonly string[] s_keys = { "SatelliteID", "RtpStartPort", "RtpEndPort", "EnableHolePunching", "XccLocalAclEntries", "XccWanAclEntries", "NetworkTraceAdapter" };

        /// <summary>
        /// Wraps the settings of the PBX.
        /// </summary>
        public FreeSwitch(ATTPBXObjectSerial a_pbx)
            : base(a_pbx, s_keys)
        {
        }

        /// <summary>Satellite the softswitch runs on; empty for this server.</summary>
        public ATGuid SatelliteID { get => GetGuid("SatelliteID"); set => SetGuid("SatelliteID", value); }

        /// <summary>First RTP port.</summary>
        public int RtpStartPort { get => GetInt("RtpStartPort", 30000); set => SetInt("RtpStartPort", value); }

        /// <summary>Last RTP port.</summary>
        public int RtpEndPort { get => GetInt("RtpEndPort", 33000); set => SetInt("RtpEndPort", value); }

        /// <summary>NAT hole punching for media.</summary>
        public bool EnableHolePunching { get => GetBool("EnableHolePunching", false); set => SetBool("EnableHolePunching", value); }

        /// <summary>Networks allowed from the local side.</summary>
        public List<XccAclEntry> XccLocalAclEntries { get => GetList<XccAclEntry>("XccLocalAclEntries"); set => SetList("XccLocalAclEntries", value); }

        /// <summary>Networks allowed from the WAN side.</summary>
        public List<XccAclEntry> XccWanAclEntries { get => GetList<XccAclEntry>("XccWanAclEntries"); set => SetList("XccWanAclEntries", value); }

        /// <summary>Indexes of the network adapters traced.</summary>
        public List<ushort> NetworkTraceAdapter { get => GetList<ushort>("NetworkTraceAdapter"); set => SetList("NetworkTraceAdapter", value); }

        /// <summary>Host of the softswitch event socket (the PBX's host).</summary>
        public string HostIPAddress { get => SerialHost; set => SerialHost = value; }

        /// <summary>Port of the softswitch event socket (the PBX's port).</summary>
        public int Port { get => SerialPort; set => SerialPort = value; }

        /// <summary>
        /// A network allowed to reach the call controller.
        /// </summary>
        public class XccAclEntry
        {
            /// <summary>Network in CIDR form, e.g. 192.168.0.0/16.</summary>
            public string Address { get; set; }

            /// <summary>Note of the administrator.</summary>
            public string Description { get; set; }
        }
    }
}
