using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using CALBEREL.Atlas.ScheduleCollection.Public;

namespace CALBEREL.Atlas.TeamDesk
{
    /// <summary>
    /// A call-center queue with its agents, sounds, forwardings, opening times and exclusions. A new
    /// queue carries the default values.
    /// </summary>
    public class CCConfigurationQueue
    {
        private readonly List<CCConfigurationAgent> m_agents = new List<CCConfigurationAgent>();
        private readonly List<CCConfigurationSoundBase> m_sounds = new List<CCConfigurationSoundBase>();
        private readonly List<CCConfigurationForwarding> m_forwardings = new List<CCConfigurationForwarding>();
        private CCConfigurationQueueJournalDetails m_journalDetails = CCConfigurationQueueJournalDetails.Default;

        /// <summary>
        /// Creates a queue of the given group.
        /// </summary>
        public CCConfigurationQueue(Guid a_id, string a_name, string a_description, Guid a_containerID, string a_containerName)
        {
            ID = a_id;
            Name = a_name;
            Description = a_description;
            ContainerID = a_containerID;
            ContainerName = a_containerName;
        }

        /// <summary>ID of the queue.</summary>
        public Guid ID { get; }
        /// <summary>Name of the queue.</summary>
        public string Name { get; set; }
        /// <summary>Description of the queue.</summary>
        public string Description { get; set; }
        /// <summary>ID of the group the queue belongs to.</summary>
        public Guid ContainerID { get; }
        /// <summary>Name of the group the queue belongs to.</summary>
        public string ContainerName { get; }
        /// <summary>True when the group's users take calls as agents.</summary>
        public bool ContainerUserAsAgent { get; set; }
        /// <summary>Recipients of the queue's notifications.</summary>
        public string NotificationRecipients { get; set; }
        /// <summary>Post-processing time after a call.</summary>
        public ATCallCenterPostProcessingTime PostProcessingTime { get; set; } = ATCallCenterPostProcessingTime.None;
        /// <summary>Distribution strategy.</summary>
        public ATCallCenterQueueStrategy DistributionStrategy { get; set; } = ATCallCenterQueueStrategy.RoundRobin;
        /// <summary>KPI: minimum available agents.</summary>
        public int KPIAvailableAgent { get; set; } = 1;
        /// <summary>KPI: maximum callers in the queue.</summary>
        public int KPIQueueCaller { get; set; } = 3;
        /// <summary>KPI: maximum seconds of the longest waiting caller.</summary>
        public int KPILongestWaitingCaller { get; set; } = 120;
        /// <summary>Maximum seconds a caller waits.</summary>
        public int MaxWaitTime { get; set; } = 300;
        /// <summary>Maximum seconds a caller waits while no agent is available.</summary>
        public int MaxWaitTimeNoAgent { get; set; } = 300;
        /// <summary>Missed calls after which an agent is logged off; 0 for never.</summary>
        public int MaxMissedCalls { get; set; }
        /// <summary>True when the forwardings outside business time are in use.</summary>
        public bool ForwardingOutsideBusinessActive { get; set; }
        /// <summary>True when the forwardings inside business time are in use.</summary>
        public bool ForwardingInsideBusinessActive { get; set; }
        /// <summary>Extended settings, key to value.</summary>
        public ConcurrentDictionary<string, string> Extensions { get; set; } = new ConcurrentDictionary<string, string>();
        /// <summary>Opening times and exclusions.</summary>
        public IATScheduledWeekConfig ScheduledWeek { get; set; } = ATScheduledWeekConfigFactory.GetAnInstance();
        /// <summary>Sound played during each exclusion, by exclusion ID.</summary>
        public ConcurrentDictionary<Guid, Guid> ScheduledExclusionsSoundMap { get; } = new ConcurrentDictionary<Guid, Guid>();
        /// <summary>What may be set on the queue.</summary>
        public CCConfigurationQueueCapabilities MaxCapabilities { get; } = new CCConfigurationQueueCapabilities((ATCallCenterQueueStrategy[])Enum.GetValues(typeof(ATCallCenterQueueStrategy)));
        /// <summary>The agents of the queue.</summary>
        public IEnumerable<CCConfigurationAgent> Agents => m_agents;
        /// <summary>The sounds of the queue.</summary>
        public IEnumerable<CCConfigurationSoundBase> Sounds => m_sounds;
        /// <summary>The forwardings of the queue.</summary>
        public IEnumerable<CCConfigurationForwarding> Forwardings => m_forwardings;

        /// <summary>Adds an agent.</summary>
        public void AddAgent(CCConfigurationAgent a_agent)
        {
            m_agents.Add(a_agent);
        }

        /// <summary>Adds a sound.</summary>
        public void AddSound(CCConfigurationSoundBase a_sound)
        {
            m_sounds.Add(a_sound);
        }

        /// <summary>Adds a forwarding.</summary>
        public void AddForwarding(CCConfigurationForwarding a_forwarding)
        {
            m_forwardings.Add(a_forwarding);
        }

        /// <summary>Returns how much of a call is journaled.</summary>
        public CCConfigurationQueueJournalDetails GetJournalDetailing()
        {
            return m_journalDetails;
        }

        /// <summary>Sets how much of a call is journaled.</summary>
        public void SetJournalDetailing(CCConfigurationQueueJournalDetails a_journalDetails)
        {
            m_journalDetails = a_journalDetails;
        }
    }
}
