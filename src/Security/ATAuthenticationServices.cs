using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.Security
{
    /// <summary>
    /// The identity of the caller: the signed-in identity, or on a thread that pushed the system
    /// token, the system identity until the token is popped.
    /// </summary>
    public static class ATAuthenticationServices
    {
        /// <summary>
        /// Identity of the server itself (all roles).
        /// </summary>
        public static readonly ATClientIdentity SystemIdentity = new ATClientIdentity(
            ATGuid.Empty, "System", ATIdentityRoles.Admin | ATIdentityRoles.Superadmin | ATIdentityRoles.TeamDeskEditor | ATIdentityRoles.DataProtectionOfficer);

        private static readonly ATClientIdentity s_anonymous = new ATClientIdentity(ATGuid.Empty, string.Empty, ATIdentityRoles.None);
        private static volatile ATClientIdentity s_signedIn;
        [ThreadStatic]
        private static Stack<ATClientIdentity> t_tokens;

        /// <summary>
        /// The caller's identity; an anonymous identity without roles when nobody signed in.
        /// </summary>
        public static ATClientIdentity ClientIdentity
        {
            get
            {
                if (t_tokens != null && t_tokens.Count > 0)
                {
                    return t_tokens.Peek();
                }
                return s_signedIn ?? s_anonymous;
            }
        }

        /// <summary>
        /// Signs a_identity in for the process; null signs out.
        /// </summary>
        public static void SignIn(ATClientIdentity a_identity)
        {
            s_signedIn = a_identity;
        }

        /// <summary>
        /// Makes the system identity the caller on this thread until PopAuthenticationToken.
        /// </summary>
        public static void PushSystemToken()
        {
            (t_tokens ?? (t_tokens = new Stack<ATClientIdentity>())).Push(SystemIdentity);
        }

        /// <summary>
        /// Ends the latest PushSystemToken of this thread.
        /// </summary>
        public static void PopAuthenticationToken()
        {
            if (t_tokens != null && t_tokens.Count > 0)
            {
                t_tokens.Pop();
            }
        }
    }
}
