namespace CALBEREL.Atlas.Security
{
    /// <summary>
    /// Who calls: user GUID, full name and roles.
    /// </summary>
    public sealed class ATClientIdentity
    {
        /// <summary>
        /// Identity with its user, name and roles.
        /// </summary>
        public ATClientIdentity(ATGuid a_userGuid, string a_fullname, ATIdentityRoles a_roles)
        {
            UserGuid = a_userGuid;
            Fullname = a_fullname ?? string.Empty;
            Roles = a_roles;
        }

        /// <summary>
        /// GUID of the user.
        /// </summary>
        public ATGuid UserGuid { get; }

        /// <summary>
        /// Full name of the user.
        /// </summary>
        public string Fullname { get; }

        /// <summary>
        /// Roles of the user.
        /// </summary>
        public ATIdentityRoles Roles { get; }

        /// <summary>
        /// True when the identity has every role in a_roles.
        /// </summary>
        public bool HasRole(ATIdentityRoles a_roles)
        {
            return (Roles & a_roles) == a_roles;
        }
    }
}
