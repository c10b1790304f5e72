namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// Detail level of a PBX's CTI log.
    /// </summary>
    public enum ATTPBXLogMode
    {
        Off = 0,
        Error = 1,
        Standard = 2,
        Extended = 3,
        Debug = 4,
    }
}
