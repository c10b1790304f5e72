using System;

namespace CALBEREL.Atlas.ScheduleCollection.Public
{
    /// <summary>
    /// Days of the week as flags; only single days are members, so enumerating the values never
    /// yields a combination.
    /// </summary>
    [Flags]
    public enum ATScheduledDaysOfWeek
    {
        None = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 4,
        Thursday = 8,
        Friday = 16,
        Saturday = 32,
        Sunday = 64
    }
}
