namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// Kind of object an admin watch covers.
    /// </summary>
    public enum ATTAdminObject
    {
        ObjectAll = 0,
        PBX,
        PBXLine
    }

    /// <summary>
    /// What an admin watch keeps up to date for its objects.
    /// </summary>
    public enum ATTAdminObjectWatch
    {
        None = 0,
        State,
        Extension,
        Pbx,
        Usage
    }
}
