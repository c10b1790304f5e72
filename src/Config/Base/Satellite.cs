using CALBEREL.Atlas.Satellite;

namespace CALBEREL.Atlas.Config.Base
{
    /// <summary>
    /// Satellite server objects, set at start.
    /// </summary>
    public static class Satellite
    {
        /// <summary>
        /// The satellite manager.
        /// </summary>
        public static ISatelliteManager SatelliteManager { get; set; }
    }
}
