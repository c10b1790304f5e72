namespace CALBEREL.Atlas.TeamDesk
{
    /// <summary>
    /// Whether a queue forwarding applies inside or outside business time.
    /// </summary>
    public enum ATCallCenterForwardingTimeType
    {
        InBusiness,
        OutBusiness
    }
}
