using System;
using System.Data;
using CALBEREL.Atlas.TeamDesk;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// Values a new queue starts with.
    /// </summary>
    public class CFGCallCenterQueueDefaultValuesDto : ATVisualParamObject
    {
        /// <summary>Distribution strategy.</summary>
        public ATCallCenterQueueStrategy QueueDistributionStrategy { get; set; }
        /// <summary>Post-processing time.</summary>
        public ATCallCenterPostProcessingTime QueuePostProcessingTime { get; set; }
        /// <summary>German greeting sound.</summary>
        public Guid SoundGreetingDE { get; set; }
        /// <summary>German in-business sound.</summary>
        public Guid SoundInBusinessDE { get; set; }
        /// <summary>German waiting sound.</summary>
        public Guid SoundWaitingDE { get; set; }
        /// <summary>German forwarding sound.</summary>
        public Guid SoundForwardingDE { get; set; }
        /// <summary>German fallback sound.</summary>
        public Guid SoundFallbackDE { get; set; }
        /// <summary>German exit sound.</summary>
        public Guid SoundExitDE { get; set; }
        /// <summary>German exclusion sound.</summary>
        public Guid SoundExclusionDE { get; set; }
        /// <summary>German recording sound.</summary>
        public Guid SoundRecordingDE { get; set; }
        /// <summary>English greeting sound.</summary>
        public Guid SoundGreetingEN { get; set; }
        /// <summary>English in-business sound.</summary>
        public Guid SoundInBusinessEN { get; set; }
        /// <summary>English waiting sound.</summary>
        public Guid SoundWaitingEN { get; set; }
        /// <summary>English forwarding sound.</summary>
        public Guid SoundForwardingEN { get; set; }
        /// <summary>English fallback sound.</summary>
        public Guid SoundFallbackEN { get; set; }
        /// <summary>English exit sound.</summary>
        public Guid SoundExitEN { get; set; }
        /// <summary>English exclusion sound.</summary>
        public Guid SoundExclusionEN { get; set; }
        /// <summary>English recording sound.</summary>
        public Guid SoundRecordingEN { get; set; }
        /// <summary>KPI: minimum available agents.</summary>
        public int KPIAvailableAgent { get; set; }
        /// <summary>KPI: maximum callers in the queue.</summary>
        public int KPIQueueCaller { get; set; }
        /// <summary>KPI: maximum seconds of the longest waiting caller.</summary>
        public int KPILongestWaitingCaller { get; set; }
        /// <summary>Journal details.</summary>
        public CCConfigurationQueueJournalDetails JournalDetails { get; set; }
        /// <summary>Maximum seconds a caller waits.</summary>
        public int MaxWaitTime { get; set; }
        /// <summary>Maximum seconds a caller waits while no agent is available.</summary>
        public int MaxWaitTimeNoAgent { get; set; }
        /// <summary>Missed calls after which an agent is logged off.</summary>
        public int MaxMissedCalls { get; set; }
        /// <summary>Description of the extended settings.</summary>
        public DataTable ExtendedSettingsInfo { get; set; }
        /// <summary>Forwardings outside business time in use.</summary>
        public bool ForwardingOutsideBusinessActive { get; set; }
        /// <summary>Forwardings inside business time in use.</summary>
        public bool ForwardingInsideBusinessActive { get; set; }
    }
}
