namespace CALBEREL.Atlas.Connection
{
    /// <summary>
    /// Whether a remote host is currently reached.
    /// </summary>
    public enum ATConnectionState
    {
        Disconnected,
        Connected
    }
}
