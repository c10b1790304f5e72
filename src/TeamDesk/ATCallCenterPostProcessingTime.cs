namespace CALBEREL.Atlas.TeamDesk
{
    /// <summary>
    /// Time an agent keeps for post-processing after a queue call.
    /// </summary>
    public enum ATCallCenterPostProcessingTime
    {
        None,
        Seconds15,
        Seconds30,
        Seconds60,
        Seconds120
    }
}
