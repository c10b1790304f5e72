using CALBEREL.Atlas.TeamDesk;

namespace CALBEREL.Atlas.Config.Base
{
    /// <summary>
    /// TeamDesk server objects, set at start.
    /// </summary>
    public static class TeamDesk
    {
        /// <summary>
        /// The TeamDesk licence manager; null when there is none.
        /// </summary>
        public static IATTeamDeskLicenseManager TeamDeskLicenseManager { get; set; }
    }
}
