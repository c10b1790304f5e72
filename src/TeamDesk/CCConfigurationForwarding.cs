using System;

namespace CALBEREL.Atlas.TeamDesk
{
    /// <summary>
    /// A forwarding of a queue for inside or outside business time.
    /// </summary>
    public class CCConfigurationForwarding
    {
        /// <summary>
        /// Creates a forwarding for the given time type.
        /// </summary>
        public CCConfigurationForwarding(Guid a_id, ATCallCenterForwardingTimeType a_timeType)
        {
            ID = a_id;
            TimeType = a_timeType;
        }

        /// <summary>ID of the forwarding.</summary>
        public Guid ID { get; }
        /// <summary>Inside or outside business time.</summary>
        public ATCallCenterForwardingTimeType TimeType { get; }
        /// <summary>True when the forwarding is in use.</summary>
        public bool IsActive { get; set; }
        /// <summary>Position among the forwardings of the same time type, starting at 1.</summary>
        public int Order { get; set; }
        /// <summary>Kind of target.</summary>
        public ATCallCenterForwardingTargetType TargetType { get; set; }
        /// <summary>Voice mail or phone number of the target.</summary>
        public string TargetNumber { get; set; }
        /// <summary>Target queue of a hotline forwarding.</summary>
        public Guid TargetQueue { get; set; }
        /// <summary>Seconds before the forwarding takes effect.</summary>
        public int Duration { get; set; }
        /// <summary>Gateway used for a phone target.</summary>
        public Guid TargetGateway { get; set; }
        /// <summary>True when the target does not exist or has no number; set by the configuration manager.</summary>
        public bool ForwardingInvalid { get; set; }
    }
}
