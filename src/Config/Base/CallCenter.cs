using CALBEREL.Atlas.TeamDesk;

namespace CALBEREL.Atlas.Config.Base
{
    /// <summary>
    /// Call-center server objects, set at start.
    /// </summary>
    public static class CallCenter
    {
        /// <summary>
        /// The call-center configuration manager.
        /// </summary>
        public static ICCConfigurationManager CCConfigurationManager { get; set; }
    }
}
