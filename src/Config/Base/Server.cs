using CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Config.Base
{
    /// <summary>
    /// Server-side services, set at start.
    /// </summary>
    public static class Server
    {
        /// <summary>
        /// The edge server service; null when there is none.
        /// </summary>
        public static IATTEdgeServerService EdgeServerService { get; set; }
    }
}
