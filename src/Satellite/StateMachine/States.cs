namespace CALBEREL.Atlas.Satellite.StateMachine
{
    /// <summary>
    /// States a managed satellite moves through, from adding and assignment over installation to
    /// production, stop and removal.
    /// </summary>
    public enum States
    {
        Unknown,
        Adding,
        TryAssign,
        SatelliteReady,
        Installing,
        Initializing,
        UpdatingPbxconfig,
        Configurated,
        Running,
        Starting,
        Stopping,
        Stopped,
        Failure,
        Removing,
        Retained,
        Updating,
        AllUpdatedWithError
    }
}
