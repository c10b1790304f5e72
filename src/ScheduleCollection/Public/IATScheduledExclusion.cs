using System;

namespace CALBEREL.Atlas.ScheduleCollection.Public
{
    /// <summary>
    /// A period in which the normal schedule does not apply (holiday, closing day). End equal to
    /// DateTime.MinValue marks a single day.
    /// </summary>
    public interface IATScheduledExclusion
    {
        /// <summary>ID of the exclusion.</summary>
        Guid ID { get; }
        /// <summary>Name of the exclusion.</summary>
        string Name { get; }
        /// <summary>Description of the exclusion.</summary>
        string Description { get; }
        /// <summary>True when the exclusion repeats every year.</summary>
        bool Annual { get; }
        /// <summary>Start of the exclusion.</summary>
        DateTime Start { get; }
        /// <summary>End of the exclusion, DateTime.MinValue for a single day.</summary>
        DateTime End { get; }
    }
}
