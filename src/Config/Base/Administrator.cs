using CALBEREL.Atlas.Security;

namespace CALBEREL.Atlas.Config.Base
{
    /// <summary>
    /// Roles of the caller (ATAuthenticationServices.ClientIdentity), read at each call.
    /// </summary>
    public static class Administrator
    {
        /// <summary>
        /// True when the caller is an administrator or superadmin.
        /// </summary>
        public static bool IsAdmin()
        {
            ATClientIdentity l_identity = ATAuthenticationServices.ClientIdentity;
            return l_identity.HasRole(ATIdentityRoles.Admin) || l_identity.HasRole(ATIdentityRoles.Superadmin);
        }

        /// <summary>
        /// True when the caller is a superadmin.
        /// </summary>
        public static bool HasRoleSuperadmin
        {
            get { return ATAuthenticationServices.ClientIdentity.HasRole(ATIdentityRoles.Superadmin); }
        }

        /// <summary>
        /// True when the caller may edit TeamDesk settings.
        /// </summary>
        public static bool HasRoleTeamDeskEditor
        {
            get { return ATAuthenticationServices.ClientIdentity.HasRole(ATIdentityRoles.TeamDeskEditor); }
        }

        /// <summary>
        /// True when the caller is a data protection officer.
        /// </summary>
        public static bool HasRoleDataProtectionOfficer
        {
            get { return ATAuthenticationServices.ClientIdentity.HasRole(ATIdentityRoles.DataProtectionOfficer); }
        }
    }
}
