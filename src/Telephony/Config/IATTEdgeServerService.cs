namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// The edge server (MXP proxy) in front of the mobile PBX.
    /// </summary>
    public interface IATTEdgeServerService
    {
        /// <summary>
        /// Connects to the edge server at host and port and tells its state and version.
        /// </summary>
        ATTEdgeServerInfo CheckConnectionAndGetInfos(string a_host, int a_port);
    }
}
