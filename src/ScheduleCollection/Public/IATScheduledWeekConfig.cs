using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.ScheduleCollection.Public
{
    /// <summary>
    /// A week schedule: opening times per day and exclusions.
    /// </summary>
    public interface IATScheduledWeekConfig
    {
        /// <summary>Adds time ranges to the given days; repeated calls accumulate.</summary>
        void AddDays(ATScheduledDaysOfWeek a_days, List<(DateTime, DateTime)> a_times);

        /// <summary>Adds or replaces (by ID) an exclusion; an end of DateTime.MinValue marks a single day.</summary>
        void AddExclusion(Guid a_id, string a_name, string a_description, bool a_annual, DateTime a_start, DateTime a_end);

        /// <summary>Sets the time zone the times are meant in.</summary>
        void SetTimeZone(TimeZoneInfo a_timeZone);

        /// <summary>The day entries in the order they were first added.</summary>
        IEnumerable<ATScheduledDays> GetDays();

        /// <summary>The exclusions in the order they were added.</summary>
        IEnumerable<IATScheduledExclusion> GetExclusions();
    }
}
