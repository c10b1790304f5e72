using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.ScheduleCollection.Public.DTOs;

namespace CALBEREL.Atlas.ScheduleCollection.Public
{
    /// <summary>
    /// In-memory week schedule.
    /// </summary>
    internal class ATScheduledWeekConfig : IATScheduledWeekConfig
    {
        private readonly List<ATScheduledDays> m_days = new List<ATScheduledDays>();
        private readonly List<ATScheduledExclusionDto> m_exclusions = new List<ATScheduledExclusionDto>();
        private TimeZoneInfo m_timeZone = TimeZoneInfo.Local;

        /// <summary>Adds time ranges to the entry of the given days, creating it on first use.</summary>
        public void AddDays(ATScheduledDaysOfWeek a_days, List<(DateTime, DateTime)> a_times)
        {
            ATScheduledDays l_entry = m_days.FirstOrDefault(d => d.Days == a_days);
            if (l_entry == null)
            {
                l_entry = new ATScheduledDays(a_days);
                m_days.Add(l_entry);
            }
            l_entry.Times.AddRange(a_times ?? new List<(DateTime, DateTime)>());
        }

        /// <summary>Adds an exclusion, replacing one with the same ID.</summary>
        public void AddExclusion(Guid a_id, string a_name, string a_description, bool a_annual, DateTime a_start, DateTime a_end)
        {
            m_exclusions.RemoveAll(e => e.ID == a_id);
            m_exclusions.Add(new ATScheduledExclusionDto { ID = a_id, Name = a_name, Description = a_description, Annual = a_annual, Start = a_start, End = a_end });
        }

        /// <summary>Sets the time zone the times are meant in.</summary>
        public void SetTimeZone(TimeZoneInfo a_timeZone)
        {
            m_timeZone = a_timeZone ?? TimeZoneInfo.Local;
        }

        /// <summary>The day entries.</summary>
        public IEnumerable<ATScheduledDays> GetDays()
        {
            return m_days.ToList();
        }

        /// <summary>The exclusions.</summary>
        public IEnumerable<IATScheduledExclusion> GetExclusions()
        {
            return m_exclusions.ToList();
        }
    }
}
