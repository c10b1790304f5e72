using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.TeamDesk
{
    /// <summary>
    /// Counts the TeamDesk licences a user lacks for a call-center group.
    /// </summary>
    public interface IATTeamDeskLicenseManager
    {
        /// <summary>
        /// Missing licences of the user per licence kind, or null when unknown.
        /// </summary>
        Dictionary<TeamDeskUserLicenseInfoEnum, int> GetMissingTeamDeskLicenseCountOfUser(Guid a_userGuid, Guid a_containerGuid);
    }
}
