namespace CALBEREL.Atlas.ScheduleCollection.Public
{
    /// <summary>
    /// Creates week schedules.
    /// </summary>
    public static class ATScheduledWeekConfigFactory
    {
        /// <summary>
        /// Returns a new, empty week schedule in the local time zone.
        /// </summary>
        public static IATScheduledWeekConfig GetAnInstance()
        {
            return new ATScheduledWeekConfig();
        }
    }
}
