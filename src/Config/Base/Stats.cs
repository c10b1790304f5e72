using CALBEREL.Atlas.Stats;

namespace CALBEREL.Atlas.Config.Base
{
    /// <summary>
    /// Statistics server objects, set at start.
    /// </summary>
    public static class Stats
    {
        /// <summary>
        /// The statistics general settings manager; null when there is none.
        /// </summary>
        public static IATStatsGeneralSettingsManager GeneralSettingsManager { get; set; }
    }
}
