using System;

namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// Flags of a virtual line.
    /// </summary>
    [Flags]
    public enum ATTVirtualLineFlags
    {
        None = 0,
        AnyDeviceLine = 0x1,
        Appliance = 0x2,
        AppSpecific1 = 0x4,
        AutoAddUser = 0x8,
        BasetypeIsVirtual = 0x10,
        ConferenceLine = 0x20,
        Reset = 0x40,
        SyncUserNumber = AppSpecific1,
    }

    /// <summary>
    /// Who may open a virtual line.
    /// </summary>
    public enum ATTVirtualLineOwnerOpenMode
    {
        Fix,
        Dynamic,
        LoggedOnUser,
    }

    /// <summary>
    /// Kind of a virtual line.
    /// </summary>
    public enum enumVirtualLineType
    {
        Unused,
        Private,
        Shared,
        AnyDevice,
        UserLine,
        UserPhone,
    }

    /// <summary>
    /// Behaviour when a line is already used.
    /// </summary>
    [Flags]
    public enum ATTConflictUsedLines
    {
        None = 0,
        QueryNo = 0x1,
        MonitorYes = 0x2,
    }

    /// <summary>
    /// Behaviour when a virtual line is opened a second time.
    /// </summary>
    [Flags]
    public enum ATTConflictVirtualLineOpen
    {
        None = 0,
        IgnoreReservation = 0x1,
    }
}
