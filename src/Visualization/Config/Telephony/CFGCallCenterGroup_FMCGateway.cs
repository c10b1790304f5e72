using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// An FMC gateway with the group queues it dials in to.
    /// </summary>
    public class CFGCallCenterGroup_FMCGateway : ATVisualParamObject
    {
        /// <summary>
        /// Creates the entry; the dial-in entries are copied at once.
        /// </summary>
        public CFGCallCenterGroup_FMCGateway(string a_guid, string a_name, bool a_enabled, IEnumerable<(Guid ContainerID, Guid QueueID)> a_callCenterDialInEntries)
        {
            Guid = a_guid;
            Name = a_name;
            Enabled = a_enabled;
            CallCenterDialInEntries = a_callCenterDialInEntries.ToList();
        }

        /// <summary>GUID of the gateway.</summary>
        public string Guid { get; }
        /// <summary>Name of the gateway.</summary>
        public string Name { get; }
        /// <summary>True when the gateway is enabled.</summary>
        public bool Enabled { get; }
        /// <summary>Group and queue of each dial-in entry.</summary>
        public List<(Guid ContainerID, Guid QueueID)> CallCenterDialInEntries { get; }
    }
}
