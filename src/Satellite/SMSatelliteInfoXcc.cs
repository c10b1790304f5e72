using System.Collections.Generic;

namespace CALBEREL.Atlas.Satellite
{
    /// <summary>
    /// Data of a satellite that runs an XCC PBX; the details are known once the satellite is
    /// assigned.
    /// </summary>
    public class SMSatelliteInfoXcc : SMSatelliteInfoBase
    {
        /// <summary>
        /// Time server the satellite uses.
        /// </summary>
        public string NtpServer { get; set; }

        /// <summary>
        /// Version of the bridge installed on the satellite.
        /// </summary>
        public string BridgeVersion { get; set; }

        /// <summary>
        /// Version of the satellite software.
        /// </summary>
        public string SatelliteVersion { get; set; }

        /// <summary>
        /// The satellite's network interfaces.
        /// </summary>
        public List<SMSatelliteNetworkInterface> NetworkInterfaces { get; set; } = new List<SMSatelliteNetworkInterface>();
    }

    /// <summary>
    /// A network interface of a satellite.
    /// </summary>
    public class SMSatelliteNetworkInterface
    {
        /// <summary>
        /// Interface name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// IPv4 address of the interface.
        /// </summary>
        public string IpV4 { get; set; }
    }
}
