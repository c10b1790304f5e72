namespace CALBEREL.Atlas.TeamDesk
{
    /// <summary>
    /// Target of a queue forwarding: a voice mail or phone number, or another queue (hotline).
    /// </summary>
    public enum ATCallCenterForwardingTargetType
    {
        VoiceMail,
        Phone,
        Hotline
    }
}
