using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Net
{
    /// <summary>
    /// The network adapters a packet trace can record on, read from this machine's network interfaces.
    /// </summary>
    public class ATWinDumpAdapterInfos
    {
        private readonly IATLoggingEx m_log;

        /// <summary>
        /// Creates an empty list; TryReload fills it.
        /// </summary>
        public ATWinDumpAdapterInfos(IATLoggingEx a_log)
        {
            m_log = a_log;
        }

        /// <summary>
        /// The adapters, numbered from 1 in the order of the machine's interfaces.
        /// </summary>
        public IReadOnlyList<ATWinDumpAdapter> AdapterList { get; private set; } = new List<ATWinDumpAdapter>();

        /// <summary>
        /// Reads the adapters again. a_toolFolder and a_toolName name the trace tool whose numbering
        /// the list follows; the list is read from the network interfaces. On failure a_message says why.
        /// </summary>
        public bool TryReload(ref string a_message, string a_toolFolder, string a_toolName)
        {
            try
            {
                AdapterList = NetworkInterface.GetAllNetworkInterfaces().Select((n, i) => new ATWinDumpAdapter
                {
                    Index = i + 1,
                    Name = n.Name,
                    Description = n.Description ?? string.Empty,
                    IsLoopback = n.NetworkInterfaceType == NetworkInterfaceType.Loopback,
                    IsUp = n.OperationalStatus == OperationalStatus.Up,
                    HasGateway = n.GetIPProperties().GatewayAddresses.Count > 0
                }).ToList();
                return true;
            }
            catch (Exception ex)
            {
                a_message = ex.Message;
                m_log?.LOG_DEBUGHIGH("ATWinDumpAdapterInfos.TryReload", ex);
                return false;
            }
        }

        /// <summary>
        /// The first loopback adapter; false when there is none.
        /// </summary>
        public bool TryGetDefaultLoopbackAdapter(ref ATWinDumpAdapter a_adapter, ref string a_message)
        {
            a_adapter = AdapterList.FirstOrDefault(a => a.IsLoopback);
            if (a_adapter == null)
            {
                a_message = "No loopback adapter found.";
            }
            return a_adapter != null;
        }

        /// <summary>
        /// The first adapter that is up and not loopback, one with a default gateway first; false when there is none.
        /// </summary>
        public bool TryGetDefaultStandardAdapter(ref ATWinDumpAdapter a_adapter, ref string a_message)
        {
            a_adapter = AdapterList.Where(a => !a.IsLoopback && a.IsUp).OrderBy(a => a.HasGateway ? 0 : 1).FirstOrDefault();
            if (a_adapter == null)
            {
                a_message = "No network adapter found that is up.";
            }
            return a_adapter != null;
        }
    }
}
