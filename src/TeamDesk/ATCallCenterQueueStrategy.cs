namespace CALBEREL.Atlas.TeamDesk
{
    /// <summary>
    /// How a call-center queue distributes calls to its agents.
    /// </summary>
    public enum ATCallCenterQueueStrategy
    {
        RoundRobin,
        TopDown,
        LongestIdle,
        Random,
        RingAll
    }
}
