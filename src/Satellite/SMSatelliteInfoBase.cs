using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.Satellite
{
    /// <summary>
    /// Data every satellite has.
    /// </summary>
    public abstract class SMSatelliteInfoBase
    {
        /// <summary>
        /// Display name.
        /// </summary>
        public string SatelliteName { get; set; }

        /// <summary>
        /// Free description.
        /// </summary>
        public string SatelliteDescription { get; set; }

        /// <summary>
        /// Host (IP address) the satellite is reached at.
        /// </summary>
        public string SatelliteHost { get; set; }

        /// <summary>
        /// Port the satellite is reached at.
        /// </summary>
        public int SatellitePort { get; set; }

        /// <summary>
        /// Whether the server currently reaches the satellite.
        /// </summary>
        public ATConnectionState ConnectionState { get; set; }

        /// <summary>
        /// Whether the satellite's monitoring is switched on.
        /// </summary>
        public bool IsMonitoringActive { get; set; }
    }
}
