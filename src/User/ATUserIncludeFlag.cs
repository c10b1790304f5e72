using System;

namespace CALBEREL.Atlas.User
{
    /// <summary>
    /// What a user lookup includes. The in-memory directory always holds the whole user, so the
    /// flags select no data; MARKED_FOR_DELETE is accepted for users marked for deletion.
    /// </summary>
    [Flags]
    public enum ATUserIncludeFlag
    {
        /// <summary>Nothing extra.</summary>
        None = 0,
        /// <summary>Nothing extra.</summary>
        NONE = 0,
        /// <summary>The GUID and names.</summary>
        UserGuid = 1,
        /// <summary>Account data.</summary>
        Extended = 2,
        /// <summary>Assignments and functionalities.</summary>
        AssignmentsAndFunctionalites = 4,
        /// <summary>Users marked for deletion too.</summary>
        MARKED_FOR_DELETE = 8,
        /// <summary>Telephony data.</summary>
        TELEPHONY = 16,
        /// <summary>Data shared with other modules.</summary>
        AllShared = 32
    }
}
