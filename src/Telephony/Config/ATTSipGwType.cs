namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// Kind of system a softswitch gateway connects to.
    /// </summary>
    public enum ATTSipGwType
    {
        Provider = 0,
        Pbx = 1,
    }
}
