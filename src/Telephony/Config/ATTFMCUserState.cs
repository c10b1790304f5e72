using System;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// The FMC state of a user on an FMC gateway.
    /// </summary>
    [Flags]
    public enum ATTFMCUserState
    {
        /// <summary>Not known yet.</summary>
        Unknown = 0,
        /// <summary>Done, or an FMC line can be made.</summary>
        Valid = 1,
        /// <summary>The user must be activated first.</summary>
        ValidActivateUser = 2,
        /// <summary>Failed.</summary>
        ErrorUnknown = 268435456,
        /// <summary>The user does not exist.</summary>
        ErrorUnknownUser = 536870912
    }
}
