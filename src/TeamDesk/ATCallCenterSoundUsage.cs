namespace CALBEREL.Atlas.TeamDesk
{
    /// <summary>
    /// Where a call-center sound is played.
    /// </summary>
    public enum ATCallCenterSoundUsage
    {
        Greeting,
        InBusiness,
        Wait,
        Forwarding,
        Fallback,
        Exit,
        Exclusion,
        Recording,
        Jingle
    }
}
