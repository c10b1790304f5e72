namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// When an action run is logged: once at its end, or at its start and its end.
    /// </summary>
    public enum ATVisualActionPrepareLoggingModes
    {
        Default = 0,
        ActionStartStop
    }
}
