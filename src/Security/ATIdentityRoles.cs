using System;

namespace CALBEREL.Atlas.Security
{
    /// <summary>
    /// Roles of a signed-in identity.
    /// </summary>
    [Flags]
    public enum ATIdentityRoles
    {
        None = 0,
        Admin = 1,
        Superadmin = 2,
        TeamDeskEditor = 4,
        DataProtectionOfficer = 8
    }
}
