namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// The outcome of a NAT type test.
    /// </summary>
    public enum NatTypeTestResult
    {
        /// <summary>Not tested.</summary>
        Unknown,
        /// <summary>The test failed (e.g. the server name cannot be resolved).</summary>
        Error,
        /// <summary>No answer from the STUN server.</summary>
        Blocked,
        /// <summary>No NAT between this machine and the server.</summary>
        OpenInternet,
        /// <summary>This machine reaches the server through a NAT.</summary>
        BehindNat
    }
}
