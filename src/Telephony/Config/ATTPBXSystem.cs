namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// Kind of PBX container a new PBX is created in.
    /// </summary>
    public enum ATTPBXSystem
    {
        Fixnet,
        FreeSwitch,
        Mobile,
    }
}
