namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// The telephony module service.
    /// </summary>
    public interface IATTModuleService
    {
        /// <summary>
        /// Runs a NAT type test against the STUN server at url and port, from the satellite given
        /// (empty: this machine).
        /// </summary>
        NatTypeTestResult ExecuteNatTypeTest(string a_stunServerUrl, int a_stunServerPort, ATGuid a_satelliteGuid);
    }
}
