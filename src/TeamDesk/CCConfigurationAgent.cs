using System;

namespace CALBEREL.Atlas.TeamDesk
{
    /// <summary>
    /// A user assigned to a queue as agent.
    /// </summary>
    public class CCConfigurationAgent
    {
        /// <summary>
        /// Creates an agent entry.
        /// </summary>
        public CCConfigurationAgent(Guid a_id, Guid a_queueID, int a_agentLevel, int a_agentPriority)
        {
            ID = a_id;
            QueueID = a_queueID;
            AgentLevel = a_agentLevel;
            AgentPriority = a_agentPriority;
        }

        /// <summary>GUID of the user.</summary>
        public Guid ID { get; }
        /// <summary>GUID of the queue.</summary>
        public Guid QueueID { get; }
        /// <summary>Level of the agent in the queue.</summary>
        public int AgentLevel { get; set; }
        /// <summary>Priority of the agent in the queue.</summary>
        public int AgentPriority { get; set; }
    }
}
