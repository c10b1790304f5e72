using System;

using CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Telephony.Config.Queue
{
    /// <summary>
    /// Kind of configuration object a change notification is about.
    /// </summary>
    public enum ATTConfigObject
    {
        DialParam,
        PBX,
        PBXLine,
    }

    /// <summary>
    /// Why a configuration object changed.
    /// </summary>
    public enum ATTConfigChangeReason
    {
        Unknown,
        New,
        Remove,
    }

    /// <summary>
    /// Which parts of a configuration object changed.
    /// </summary>
    [Flags]
    public enum ATTConfigObjectChange
    {
        None = 0,
        Properties = 0x1,
    }

    /// <summary>
    /// Notification sent after a dial param, PBX or line was created, changed or deleted.
    /// a_deletedObject holds the removed object for a Remove, else null.
    /// </summary>
    public delegate void ATTOnConfigChangeEventHandler(ATTConfigObject a_objectType, ATGuid a_guid, ATTConfigChangeReason a_reason, ATTConfigObjectChange a_change, ATTConfigObjectSerial a_deletedObject);
}
