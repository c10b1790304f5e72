using CALBEREL.Atlas.Satellite.StateMachine;

namespace CALBEREL.Atlas.Satellite
{
    /// <summary>
    /// A satellite's data together with its current state.
    /// </summary>
    public class SMStatefulSatelliteInfo
    {
        /// <summary>
        /// Name, host, connection and, for an XCC satellite, its details.
        /// </summary>
        public SMSatelliteInfoBase SatelliteInfo { get; set; }

        /// <summary>
        /// Current state.
        /// </summary>
        public States State { get; set; }

        /// <summary>
        /// Text on the last state change, e.g. why the satellite failed; may be empty.
        /// </summary>
        public string StateMessage { get; set; }
    }
}
