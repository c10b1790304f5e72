using System.Collections.Generic;

namespace CALBEREL.Atlas.TeamDesk
{
    /// <summary>
    /// What may be set on a queue.
    /// </summary>
    public class CCConfigurationQueueCapabilities
    {
        private readonly HashSet<ATCallCenterQueueStrategy> m_strategies;

        /// <summary>
        /// Creates capabilities allowing the given strategies.
        /// </summary>
        public CCConfigurationQueueCapabilities(IEnumerable<ATCallCenterQueueStrategy> a_strategies)
        {
            m_strategies = new HashSet<ATCallCenterQueueStrategy>(a_strategies);
        }

        /// <summary>
        /// True when the strategy may be set.
        /// </summary>
        public bool CanSetStrategy(ATCallCenterQueueStrategy a_strategy)
        {
            return m_strategies.Contains(a_strategy);
        }
    }
}
