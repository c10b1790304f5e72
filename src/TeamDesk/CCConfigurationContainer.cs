using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.ScheduleCollection.Public;

namespace CALBEREL.Atlas.TeamDesk
{
    /// <summary>
    /// A call-center group: its settings, queues and members.
    /// </summary>
    public class CCConfigurationContainer
    {
        private readonly List<CCConfigurationQueue> m_queues = new List<CCConfigurationQueue>();
        private readonly List<CCConfigurationUser> m_users = new List<CCConfigurationUser>();

        /// <summary>
        /// Creates an empty group with the given ID.
        /// </summary>
        public CCConfigurationContainer(Guid a_id)
        {
            ID = a_id;
        }

        /// <summary>ID of the group.</summary>
        public Guid ID { get; }
        /// <summary>Name of the group.</summary>
        public string Name { get; set; }
        /// <summary>Description of the group.</summary>
        public string Description { get; set; }
        /// <summary>Data protection level of the group's statistics.</summary>
        public int DataProtectionLevel { get; set; }
        /// <summary>True when existing statistics data is discarded.</summary>
        public bool DiscardExistingData { get; set; }
        /// <summary>True when the group works as call center.</summary>
        public bool IsActiveCallCenter { get; set; }
        /// <summary>True when analytics is on for the group.</summary>
        public bool IsActiveAnalytics { get; set; }
        /// <summary>True when direct calls to the group's agents are handled.</summary>
        public bool IsDirectCallsEnabled { get; set; }
        /// <summary>Time of the last change (UTC).</summary>
        public DateTime LastModifiedUTC { get; set; }
        /// <summary>The queues of the group.</summary>
        public IEnumerable<CCConfigurationQueue> Queues => m_queues;
        /// <summary>The members of the group.</summary>
        public IEnumerable<CCConfigurationUser> Users => m_users;

        /// <summary>Adds a queue.</summary>
        public void AddQueue(CCConfigurationQueue a_queue)
        {
            m_queues.Add(a_queue);
        }

        /// <summary>Removes every queue.</summary>
        public void RemoveAllQueues()
        {
            m_queues.Clear();
        }

        /// <summary>Adds a member.</summary>
        public void AddUser(CCConfigurationUser a_user)
        {
            m_users.Add(a_user);
        }

        /// <summary>Removes every member.</summary>
        public void RemoveAllUsers()
        {
            m_users.Clear();
        }

        /// <summary>
        /// The exclusions of all queues of the group.
        /// </summary>
        public IEnumerable<IATScheduledExclusion> GetExclusions()
        {
            return m_queues.Where(q => q.ScheduledWeek != null).SelectMany(q => q.ScheduledWeek.GetExclusions()).ToList();
        }
    }
}
