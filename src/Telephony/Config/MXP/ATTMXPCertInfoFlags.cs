using System;

namespace CALBEREL.Atlas.Telephony.Config.MXP
{
    /// <summary>
    /// Flags of an MXP certificate (values equal to TMXPCertItem.TMXPCertItemFlags).
    /// </summary>
    [Flags]
    public enum ATTMXPCertInfoFlags
    {
        /// <summary>No flag.</summary>
        None = 0,
        /// <summary>Locked: devices are refused.</summary>
        Locked = 1,
        /// <summary>The clients are told to reset at their next connection.</summary>
        ResetPending = 2
    }

    /// <summary>
    /// Filter of the certificate view (values equal to TMXPCertItemManager.TFilterFlags).
    /// </summary>
    [Flags]
    public enum ATTMXPCertInfoFilterFlags
    {
        /// <summary>The normal view.</summary>
        None = 0,
        /// <summary>Interactive detail view.</summary>
        IncludedInteractive = 1,
        /// <summary>Cached detail view.</summary>
        IncludedCached = 2
    }
}
