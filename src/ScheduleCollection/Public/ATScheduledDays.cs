using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.ScheduleCollection.Public
{
    /// <summary>
    /// Opening time ranges of a set of week days.
    /// </summary>
    public class ATScheduledDays
    {
        /// <summary>
        /// Creates an entry for the given days without time ranges.
        /// </summary>
        public ATScheduledDays(ATScheduledDaysOfWeek a_days)
        {
            Days = a_days;
        }

        /// <summary>The days this entry applies to.</summary>
        public ATScheduledDaysOfWeek Days { get; }

        /// <summary>The time ranges of the days; only the time of day of each value counts.</summary>
        public List<(DateTime Start, DateTime End)> Times { get; } = new List<(DateTime Start, DateTime End)>();
    }
}
