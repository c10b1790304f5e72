using System;

namespace CALBEREL.Atlas.ScheduleCollection.Public.DTOs
{
    /// <summary>
    /// Plain copy of a scheduled exclusion.
    /// </summary>
    public class ATScheduledExclusionDto : IATScheduledExclusion
    {
        /// <summary>ID of the exclusion.</summary>
        public Guid ID { get; set; }
        /// <summary>Name of the exclusion.</summary>
        public string Name { get; set; }
        /// <summary>Description of the exclusion.</summary>
        public string Description { get; set; }
        /// <summary>True when the exclusion repeats every year.</summary>
        public bool Annual { get; set; }
        /// <summary>Start of the exclusion.</summary>
        public DateTime Start { get; set; }
        /// <summary>End of the exclusion, DateTime.MinValue for a single day.</summary>
        public DateTime End { get; set; }
    }
}
