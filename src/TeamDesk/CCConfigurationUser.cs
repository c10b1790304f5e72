using System;

namespace CALBEREL.Atlas.TeamDesk
{
    /// <summary>
    /// A member of a call-center group with the roles it may take.
    /// </summary>
    public class CCConfigurationUser
    {
        /// <summary>
        /// Creates a member for the user with the given GUID.
        /// </summary>
        public CCConfigurationUser(Guid a_id)
        {
            ID = a_id;
        }

        /// <summary>GUID of the user.</summary>
        public Guid ID { get; }
        /// <summary>Display text of the member.</summary>
        public string Description { get; set; }
        /// <summary>True when the user may be an agent of the group's queues.</summary>
        public bool CanBeAssignedAgentRole { get; set; }
        /// <summary>True when the user has the analyst role.</summary>
        public bool HasAnalystRole { get; set; }
        /// <summary>True when the user has the supervisor role.</summary>
        public bool HasSupervisorRole { get; set; }
    }
}
