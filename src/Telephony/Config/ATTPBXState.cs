namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// Runtime state of a PBX connection.
    /// </summary>
    public enum ATTPBXState
    {
        Unknown,
        Starting,
        Started,
        Stopping,
        Stopped,
        Busy,
        Idle,
        Offline,
        LostExtensionState,
    }

    /// <summary>
    /// Runtime state of a PBX line.
    /// </summary>
    public enum ATTPBXLineState
    {
        Unknown,
        Starting,
        Started,
        Stopping,
        Stopped,
        Registered,
        Unregistered,
        Idle,
        Ringing,
        Busy,
        OnHook,
        Disconnected,
    }
}
