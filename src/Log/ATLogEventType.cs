namespace CALBEREL.Atlas.Log
{
    /// <summary>
    /// Severity of a log line.
    /// </summary>
    public enum ATLogEventType
    {
        INFO = 0,
        WARNING,
        ERROR,
        DebugHigh,
        DebugError
    }
}
