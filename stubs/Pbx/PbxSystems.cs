// Stands in for the PBX systems (the telephone systems and the drivers that connect them): keeps a runtime state per
// PBX and line, runs restarts, service stops, line tests, line reopens and the external-IP query of an XCC, takes in
// the outcome of connection tests, and writes each PBX's events as lines into its log files (layout of ATTAdmin).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Net;
using CALBEREL.Atlas.Satellite;
using CALBEREL.Atlas.Satellite.StateMachine;
using CALBEREL.Atlas.StunTurn;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Telephony.Config.ATTConfigPBX;

namespace CALBEREL.Atlas.Stubs.Pbx
{
    /// <summary>
    /// The PBX systems behind the telephony store, one process-wide instance.
    /// </summary>
    public sealed class PbxSystems
    {
        /// <summary>Log of PBX events (state changes, restarts, connection tests).</summary>
        public const string LogPbx = "PBX";
        /// <summary>Log of line events (line tests and reopens).</summary>
        public const string LogLines = "Lines";

        private class Runtime
        {
            public string Operation;
            public Task<bool> Running;
            public bool? Result;
            public string ResultText;
            public string LastAction;
            public bool ServiceStopped;
            public bool? ConnectionOk;
            public int Phase;
            public string LastState;
        }

        private readonly object m_lock = new object();
        private readonly Dictionary<ATGuid, Runtime> m_runtime = new Dictionary<ATGuid, Runtime>();
        private readonly Dictionary<ATGuid, List<Tuple<string, string>>> m_pending = new Dictionary<ATGuid, List<Tuple<string, string>>>();

        /// <summary>The one instance.</summary>
        public static readonly PbxSystems Instance = new PbxSystems();

        private PbxSystems()
        {
            AppDomain.CurrentDomain.ProcessExit += (s, e) => FlushAll();
        }

        /// <summary>Duration of one step of a restart, reopen or line test (setting PbxStandInStepMilliseconds).</summary>
        public static int StepMilliseconds
        {
            get { return Math.Max(0, ATConfigFile.GetInt("PbxStandInStepMilliseconds", 1500)); }
        }

        private Runtime Get(ATGuid a_guid)
        {
            Runtime l_rt;
            if (!m_runtime.TryGetValue(a_guid, out l_rt))
            {
                l_rt = new Runtime();
                m_runtime[a_guid] = l_rt;
            }
            return l_rt;
        }

        /// <summary>
        /// State of a PBX: Stopped when deactivated or its service was stopped, Stopping/Starting during a restart,
        /// Offline after a failed connection test or while it cannot be reached (see IsUnreachable), else Started.
        /// State changes go to the PBX's log.
        /// </summary>
        public ATTPBXState GetPBXState(ATTPBXObjectSerial a_pbx)
        {
            ATTPBXState l_state;
            bool l_unreachable = a_pbx.Enabled && IsUnreachable(a_pbx);
            lock (m_lock)
            {
                Runtime l_rt = Get(a_pbx.Guid);
                if (!a_pbx.Enabled)
                {
                    l_state = ATTPBXState.Stopped;
                }
                else if (l_rt.Operation == "restart" && l_rt.Running != null)
                {
                    l_state = l_rt.Phase == 0 ? ATTPBXState.Stopping : ATTPBXState.Starting;
                }
                else if (l_rt.ServiceStopped)
                {
                    l_state = ATTPBXState.Stopped;
                }
                else if (l_rt.ConnectionOk == false || l_unreachable)
                {
                    l_state = ATTPBXState.Offline;
                }
                else
                {
                    l_state = ATTPBXState.Started;
                }
                if (l_rt.LastState != l_state.ToString())
                {
                    Write(a_pbx.Guid, LogPbx, "PBX '" + a_pbx.Name + "': state " + (l_rt.LastState ?? "(none)") + " -> " + l_state
                        + (a_pbx.Enabled ? string.Empty : " (deactivated)"), false);
                    l_rt.LastState = l_state.ToString();
                }
            }
            return l_state;
        }

        /// <summary>
        /// True for a mobile PBX whose host and port take no TCP connection, and for a softswitch on a satellite that
        /// is not Running (or no longer exists).
        /// </summary>
        private static bool IsUnreachable(ATTPBXObjectSerial a_pbx)
        {
            if (a_pbx.PBXType == ATTPBXType.Mobile)
            {
                return !string.IsNullOrWhiteSpace(a_pbx.HostIPAddress) && a_pbx.Port > 0 && !TcpProbe.CanConnect(a_pbx.HostIPAddress, a_pbx.Port);
            }
            ISatelliteManager l_satellites = CALBEREL.Atlas.Config.Base.Satellite.SatelliteManager;
            ATGuid l_satellite = a_pbx.PBXType == ATTPBXType.FreeSwitch ? new FreeSwitch(a_pbx).SatelliteID : ATGuid.Empty;
            return !l_satellite.IsEmptyGuid && l_satellites != null
                && !(l_satellites.HasSatellite(l_satellite) && l_satellites.GetSatelliteInfo(l_satellite).State == States.Running);
        }

        /// <summary>
        /// State of a line: Stopping/Starting during a reopen, Busy during a test, Stopped when deactivated, else
        /// following its PBX: Registered when the PBX runs and the line has a number, Unregistered without one.
        /// </summary>
        public ATTPBXLineState GetLineState(ATTPBXLineObjectSerial a_line, ATTPBXObjectSerial a_pbx)
        {
            ATTPBXState l_pbxState = a_pbx == null ? ATTPBXState.Unknown : GetPBXState(a_pbx);
            lock (m_lock)
            {
                Runtime l_rt = Get(a_line.Guid);
                if (l_rt.Running != null && l_rt.Operation == "reopen")
                {
                    return l_rt.Phase == 0 ? ATTPBXLineState.Stopping : ATTPBXLineState.Starting;
                }
                if (l_rt.Running != null && l_rt.Operation == "test")
                {
                    return ATTPBXLineState.Busy;
                }
            }
            return BaseLineState(a_line, l_pbxState);
        }

        private static ATTPBXLineState BaseLineState(ATTPBXLineObjectSerial a_line, ATTPBXState a_pbxState)
        {
            if (!a_line.Enabled)
            {
                return ATTPBXLineState.Stopped;
            }
            switch (a_pbxState)
            {
                case ATTPBXState.Started:
                    return string.IsNullOrWhiteSpace(a_line.LineAddressDID) ? ATTPBXLineState.Unregistered : ATTPBXLineState.Registered;
                case ATTPBXState.Stopped:
                    return ATTPBXLineState.Stopped;
                case ATTPBXState.Stopping:
                    return ATTPBXLineState.Stopping;
                case ATTPBXState.Starting:
                    return ATTPBXLineState.Starting;
                case ATTPBXState.Unknown:
                    return ATTPBXLineState.Unknown;
                default:
                    return ATTPBXLineState.Disconnected;
            }
        }

        /// <summary>True while a restart, reopen or line test runs on the PBX or line.</summary>
        public bool IsRunning(ATGuid a_guid)
        {
            lock (m_lock)
            {
                return Get(a_guid).Running != null;
            }
        }

        /// <summary>Text of the last action on the PBX or line, null when there was none.</summary>
        public string GetLastAction(ATGuid a_guid)
        {
            lock (m_lock)
            {
                return Get(a_guid).LastAction;
            }
        }

        /// <summary>
        /// Restarts an active PBX: Stopping, then Starting, then Started, one step each; the PBX's logs start new files.
        /// False with a reason when the PBX is deactivated; a restart already running goes on.
        /// </summary>
        public bool RestartPBX(ATTPBXObjectSerial a_pbx, out string a_message)
        {
            if (!a_pbx.Enabled)
            {
                a_message = "PBX '" + a_pbx.Name + "' is deactivated and cannot be restarted.";
                Get(a_pbx.Guid).LastAction = a_message;
                Write(a_pbx.Guid, LogPbx, a_message, true);
                return false;
            }
            GetPBXState(a_pbx);
            lock (m_lock)
            {
                Runtime l_rt = Get(a_pbx.Guid);
                if (l_rt.Running != null)
                {
                    a_message = "Restart of PBX '" + a_pbx.Name + "' is running.";
                    return true;
                }
                l_rt.Operation = "restart";
                l_rt.Phase = 0;
                l_rt.LastAction = "Restart started at " + DateTime.Now.ToString("T");
                Write(a_pbx.Guid, LogPbx, "PBX '" + a_pbx.Name + "': restart requested, state " + l_rt.LastState + " -> Stopping", false);
                l_rt.LastState = ATTPBXState.Stopping.ToString();
                l_rt.Running = RunRestart(a_pbx, l_rt);
                a_message = l_rt.LastAction;
                return true;
            }
        }

        private async Task<bool> RunRestart(ATTPBXObjectSerial a_pbx, Runtime a_rt)
        {
            await Task.Yield();
            await Task.Delay(StepMilliseconds).ConfigureAwait(false);
            lock (m_lock)
            {
                a_rt.Phase = 1;
                Write(a_pbx.Guid, LogPbx, "PBX '" + a_pbx.Name + "': state Stopping -> Starting", false);
                a_rt.LastState = ATTPBXState.Starting.ToString();
            }
            await Task.Delay(StepMilliseconds).ConfigureAwait(false);
            lock (m_lock)
            {
                Flush(a_pbx.Guid);
                lock (m_pending)
                {
                    m_restartedAt[a_pbx.Guid] = DateTime.Now;
                }
                a_rt.ServiceStopped = false;
                a_rt.ConnectionOk = null;
                a_rt.Running = null;
                a_rt.LastAction = "Restart finished at " + DateTime.Now.ToString("T");
                Write(a_pbx.Guid, LogPbx, "PBX '" + a_pbx.Name + "': restarted, state Starting -> Started", false);
                a_rt.LastState = ATTPBXState.Started.ToString();
            }
            return true;
        }

        /// <summary>
        /// Stops the call controller service of a PBX (one step); it stays stopped until the next restart.
        /// </summary>
        public bool StopService(ATTPBXObjectSerial a_pbx, TimeSpan a_timeout, out string a_message)
        {
            GetPBXState(a_pbx);
            lock (m_lock)
            {
                Runtime l_rt = Get(a_pbx.Guid);
                if (l_rt.Running != null)
                {
                    a_message = "PBX '" + a_pbx.Name + "' is busy with a restart; the service was not stopped.";
                    Write(a_pbx.Guid, LogPbx, a_message, true);
                    return false;
                }
                Write(a_pbx.Guid, LogPbx, "PBX '" + a_pbx.Name + "': stopping the call controller service", false);
            }
            Thread.Sleep((int)Math.Min(StepMilliseconds, a_timeout.TotalMilliseconds));
            lock (m_lock)
            {
                Runtime l_rt = Get(a_pbx.Guid);
                l_rt.ServiceStopped = true;
                l_rt.LastAction = "Call controller service stopped at " + DateTime.Now.ToString("T");
                a_message = l_rt.LastAction;
            }
            GetPBXState(a_pbx);
            return true;
        }

        /// <summary>
        /// Starts a line test ("test") or reopen ("reopen"), or collects its result. a_wait runs it to its end within
        /// the timeout. Null while it still runs, else its outcome (a_message says why).
        /// </summary>
        public bool? LineOperation(ATTPBXLineObjectSerial a_line, ATTPBXObjectSerial a_pbx, string a_operation, bool a_wait, TimeSpan a_timeout, out string a_message)
        {
            Task<bool> l_task;
            lock (m_lock)
            {
                Runtime l_rt = Get(a_line.Guid);
                if (l_rt.Running == null && l_rt.Result == null)
                {
                    ATTPBXLineState l_before = BaseLineState(a_line, a_pbx == null ? ATTPBXState.Unknown : GetPBXState(a_pbx));
                    l_rt.Operation = a_operation;
                    l_rt.Phase = 0;
                    l_rt.LastAction = (a_operation == "test" ? "Line test" : "Reopen") + " started at " + DateTime.Now.ToString("T");
                    WriteLine(a_line, a_pbx, l_rt.LastAction + " (line state " + l_before + ")", false);
                    l_rt.Running = RunLineOperation(a_line, a_pbx, l_rt, l_before);
                }
                l_task = l_rt.Running;
            }
            if (l_task != null && a_wait)
            {
                l_task.Wait(a_timeout);
            }
            lock (m_lock)
            {
                Runtime l_rt = Get(a_line.Guid);
                if (l_rt.Result == null)
                {
                    a_message = l_rt.LastAction;
                    return null;
                }
                bool l_ok = l_rt.Result.Value;
                a_message = l_rt.ResultText;
                l_rt.Result = null;
                return l_ok;
            }
        }

        private async Task<bool> RunLineOperation(ATTPBXLineObjectSerial a_line, ATTPBXObjectSerial a_pbx, Runtime a_rt, ATTPBXLineState a_before)
        {
            await Task.Yield();
            await Task.Delay(StepMilliseconds).ConfigureAwait(false);
            lock (m_lock)
            {
                a_rt.Phase = 1;
            }
            await Task.Delay(StepMilliseconds).ConfigureAwait(false);
            ATTPBXLineState l_after = BaseLineState(a_line, a_pbx == null ? ATTPBXState.Unknown : GetPBXState(a_pbx));
            bool l_ok;
            string l_text;
            if (a_rt.Operation == "test")
            {
                l_ok = a_before == ATTPBXLineState.Registered && l_after == ATTPBXLineState.Registered;
                l_text = l_ok ? "Line test passed: number " + a_line.LineAddressDID + " answered."
                    : "Line test failed: the line is " + l_after + (a_pbx == null ? " (its PBX is missing)." : ".");
            }
            else
            {
                l_ok = l_after == ATTPBXLineState.Registered;
                l_text = l_ok ? "Line reopened: state " + l_after + "."
                    : "Line reopen failed: the line is " + l_after + (string.IsNullOrWhiteSpace(a_line.LineAddressDID) && a_line.Enabled ? " (no number)." : ".");
            }
            lock (m_lock)
            {
                a_rt.Result = l_ok;
                a_rt.ResultText = l_text;
                a_rt.LastAction = l_text + " (" + DateTime.Now.ToString("T") + ")";
                a_rt.Running = null;
                WriteLine(a_line, a_pbx, l_text, !l_ok);
            }
            return l_ok;
        }

        private void WriteLine(ATTPBXLineObjectSerial a_line, ATTPBXObjectSerial a_pbx, string a_text, bool a_error)
        {
            if (a_pbx != null)
            {
                Write(a_pbx.Guid, LogLines, "Line '" + a_line.Name + "' (" + a_line.LineAddressDID + "): " + a_text, a_error);
            }
        }

        /// <summary>
        /// Takes the outcome of a stored PBX's connection test (a TCP connect to its host and port) into its log and
        /// state: a failure marks it Offline until a later success or a restart.
        /// </summary>
        public void ReportConnectionTest(ATGuid a_pbx, bool a_reachable, string a_message)
        {
            if (!a_pbx.IsEmptyGuid)
            {
                lock (m_lock)
                {
                    Get(a_pbx).ConnectionOk = a_reachable;
                    Write(a_pbx, LogPbx, "Connection test: " + a_message, !a_reachable);
                }
            }
        }

        /// <summary>
        /// External address of an XCC as the STUN server would see it: without NAT in between, the local address this
        /// host uses towards the server, once the server takes a connection (as the NAT type test stand-in checks).
        /// a_stunServer is a STUN URI, "host" or "host:port" (default port 3478).
        /// </summary>
        public IPAddress GetExternalIP(ATTPBXObjectSerial a_pbx, string a_stunServer, TimeSpan a_timeout, out string a_message)
        {
            IPAddress l_result = null;
            string l_host = (a_stunServer ?? string.Empty).Trim();
            int l_port = 3478;
            int l_colon = l_host.LastIndexOf(':');
            ATUri l_uri;
            if (ATUri.TryParse(l_host, out l_uri))
            {
                l_host = l_uri.Host;
                l_port = l_uri.Port;
            }
            else if (l_colon > 0 && l_host.IndexOf(':') == l_colon || l_host.StartsWith("[") && l_colon > l_host.IndexOf(']'))
            {
                int.TryParse(l_host.Substring(l_colon + 1), out l_port);
                l_host = l_host.Substring(0, l_colon);
            }
            l_host = l_host.Trim('[', ']');
            IPAddress l_server;
            if (GetPBXState(a_pbx) != ATTPBXState.Started)
            {
                a_message = "PBX '" + a_pbx.Name + "' is not running.";
            }
            else if (l_host.Length == 0 || l_port <= 0 || l_port > 65535)
            {
                a_message = "No valid STUN server given: '" + a_stunServer + "'.";
            }
            else if (!IPAddress.TryParse(l_host, out l_server) && (l_server = Resolve(l_host, a_timeout)) == null)
            {
                a_message = "STUN server " + l_host + " could not be resolved.";
            }
            else if (!TcpProbe.CanConnect(l_server.ToString(), l_port))
            {
                a_message = "STUN server " + l_host + ":" + l_port + " does not answer.";
            }
            else
            {
                using (Socket l_socket = new Socket(l_server.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
                {
                    l_socket.Connect(l_server, l_port);
                    l_result = ((IPEndPoint)l_socket.LocalEndPoint).Address;
                }
                a_message = "External address by STUN server " + l_host + ":" + l_port + ": " + l_result;
            }
            lock (m_lock)
            {
                Get(a_pbx.Guid).LastAction = a_message;
                Write(a_pbx.Guid, LogPbx, a_message, l_result == null);
            }
            return l_result;
        }

        private static IPAddress Resolve(string a_host, TimeSpan a_timeout)
        {
            try
            {
                Task<IPAddress[]> l_lookup = Dns.GetHostAddressesAsync(a_host);
                return l_lookup.Wait(a_timeout) ? l_lookup.Result.FirstOrDefault() : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private readonly Dictionary<ATGuid, DateTime> m_restartedAt = new Dictionary<ATGuid, DateTime>();

        /// <summary>
        /// Queues one event line for a PBX's log as its log mode allows (Off: none, Error: errors only, else all);
        /// queued lines are written within two seconds or on Flush.
        /// </summary>
        public void Write(ATGuid a_pbx, string a_log, string a_text, bool a_error)
        {
            ATTPBXObjectSerial l_pbx = ATTAdmin.QueryPBX(a_pbx);
            if (l_pbx == null || l_pbx.LogMode == ATTPBXLogMode.Off || l_pbx.LogMode == ATTPBXLogMode.Error && !a_error)
            {
                return;
            }
            lock (m_pending)
            {
                List<Tuple<string, string>> l_lines;
                if (!m_pending.TryGetValue(a_pbx, out l_lines))
                {
                    l_lines = new List<Tuple<string, string>>();
                    m_pending[a_pbx] = l_lines;
                    Task.Delay(2000).ContinueWith(t => Flush(a_pbx));
                }
                l_lines.Add(Tuple.Create(a_log, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + (a_error ? " ERROR " : " INFO  ") + a_text));
            }
        }

        /// <summary>
        /// Writes the queued lines of a PBX into the current file of each of its logs.
        /// </summary>
        public void Flush(ATGuid a_pbx)
        {
            lock (m_pending)
            {
                List<Tuple<string, string>> l_lines;
                if (!m_pending.TryGetValue(a_pbx, out l_lines))
                {
                    return;
                }
                m_pending.Remove(a_pbx);
                DateTime l_notBefore;
                m_restartedAt.TryGetValue(a_pbx, out l_notBefore);
                try
                {
                    foreach (IGrouping<string, Tuple<string, string>> l_log in l_lines.GroupBy(l => l.Item1))
                    {
                        File.AppendAllLines(ATTAdmin.GetCurrentPBXLogFile(a_pbx, l_log.Key, l_notBefore), l_log.Select(l => l.Item2));
                    }
                }
                catch (Exception l_e)
                {
                    LogConfig.Generic.LOG_ERROR("PbxSystems.Flush", l_e);
                }
            }
        }

        private void FlushAll()
        {
            List<ATGuid> l_pbxs;
            lock (m_pending)
            {
                l_pbxs = m_pending.Keys.ToList();
            }
            l_pbxs.ForEach(Flush);
        }
    }
}
