namespace CALBEREL.Atlas.Telephony.Config.MXP
{
    /// <summary>
    /// The state of an MXP certificate.
    /// </summary>
    public enum ATTMXPCertState
    {
        /// <summary>Waiting for a device to activate it with the TAN.</summary>
        Initializing,
        /// <summary>Activated by a device.</summary>
        Created,
        /// <summary>The TAN or the certificate has expired.</summary>
        Expired
    }
}
