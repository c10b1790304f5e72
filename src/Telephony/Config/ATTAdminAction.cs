namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// Step or kind of an admin action on a PBX or line.
    /// </summary>
    public enum ATTAdminAction
    {
        None = 0,
        NONE = None,
        BeginAdminAction,
        EndAdminAction,
        Start,
        Stop,
        ePreview,
        eCreate,
        eDelete
    }

    /// <summary>
    /// Result of an admin action.
    /// </summary>
    public enum ATTAdminActionState
    {
        NONE = 0,
        Idle,
        Running,
        Started,
        Success,
        RES_ERROR,
        RUNNING_CreatePBXLines_AS
    }
}
