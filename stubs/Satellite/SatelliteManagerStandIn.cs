// Stand-in for the satellite appliances (remote hosts that run a PBX for this server) and the
// service that manages them. It keeps the satellites in memory, moves them through the states the
// callers expect and raises SatelliteStateChanged; each satellite's log files are the files under
// <DataFolder>/satellites/<guid>/<component>/, written here with one line per state change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Satellite.StateMachine;

namespace CALBEREL.Atlas.Satellite
{
    /// <summary>
    /// In-memory satellite manager: adding, assignment with the root password, start, stop,
    /// removal and log files, each move timed by the setting SatelliteStepMilliseconds.
    /// </summary>
    public class SatelliteManagerStandIn : ISatelliteManager
    {
        private class Entry
        {
            public ATGuid Guid;
            public SMSatelliteInfoXcc Info;
            public States State;
            public string Message;
            public int Run;
        }

        private static readonly States[] s_installSteps = { States.Updating, States.Installing, States.Initializing, States.UpdatingPbxconfig, States.Configurated, States.Starting, States.Running };
        private static readonly States[] s_removable = { States.Unknown, States.Adding, States.TryAssign, States.SatelliteReady, States.Failure, States.Stopped, States.Running };
        private static readonly States[] s_disconnected = { States.Unknown, States.Adding, States.TryAssign, States.Failure, States.Removing };
        private static readonly States[] s_pbxStates = { States.Starting, States.Running, States.Stopping, States.Stopped };

        private readonly List<Entry> m_satellites = new List<Entry>();
        private readonly object m_sync = new object();
        private readonly string m_folder;
        private readonly TimeSpan m_step;

        /// <summary>
        /// Raised on every state change; the sender is the boxed satellite ATGuid.
        /// </summary>
        public event EventHandler<StateChangedEventArgs> SatelliteStateChanged;

        /// <summary>
        /// Creates an empty manager whose log folders lie under the data folder.
        /// </summary>
        public SatelliteManagerStandIn()
        {
            m_folder = Path.Combine(ATConfigFile.DataFolder, "satellites");
            m_step = TimeSpan.FromMilliseconds(ATConfigFile.GetInt("SatelliteStepMilliseconds", 100));
        }

        /// <summary>
        /// The IDs of all satellites in the order they were added.
        /// </summary>
        public List<ATGuid> GetSatellites()
        {
            lock (m_sync)
            {
                return m_satellites.Select(l_e => l_e.Guid).ToList();
            }
        }

        /// <summary>
        /// A copy of the satellite's data and state; throws for an unknown ID.
        /// </summary>
        public SMStatefulSatelliteInfo GetSatelliteInfo(ATGuid a_satelliteGuid)
        {
            lock (m_sync)
            {
                var l_entry = Find(a_satelliteGuid);
                var l_info = l_entry.Info;
                return new SMStatefulSatelliteInfo
                {
                    State = l_entry.State,
                    StateMessage = l_entry.Message,
                    SatelliteInfo = new SMSatelliteInfoXcc
                    {
                        SatelliteName = l_info.SatelliteName,
                        SatelliteDescription = l_info.SatelliteDescription,
                        SatelliteHost = l_info.SatelliteHost,
                        SatellitePort = l_info.SatellitePort,
                        ConnectionState = l_info.ConnectionState,
                        IsMonitoringActive = l_info.IsMonitoringActive,
                        NtpServer = l_info.NtpServer,
                        BridgeVersion = l_info.BridgeVersion,
                        SatelliteVersion = l_info.SatelliteVersion,
                        NetworkInterfaces = l_info.NetworkInterfaces.Select(i => new SMSatelliteNetworkInterface { Name = i.Name, IpV4 = i.IpV4 }).ToList()
                    }
                };
            }
        }

        /// <summary>
        /// True when the ID belongs to a satellite.
        /// </summary>
        public bool HasSatellite(ATGuid a_satelliteGuid)
        {
            lock (m_sync)
            {
                return m_satellites.Any(l_e => l_e.Guid == a_satelliteGuid);
            }
        }

        /// <summary>
        /// Adds a satellite in state Adding; refused for an empty name or host and for a host and
        /// port another satellite already has.
        /// </summary>
        public Task<ATOperationResult<ATGuid>> TryAddSatellite(string a_name, string a_description, string a_host, int a_port)
        {
            ATGuid l_guid;
            lock (m_sync)
            {
                if (string.IsNullOrWhiteSpace(a_name))
                {
                    return Task.FromResult(ATOperationResult<ATGuid>.Failure("The satellite needs a name."));
                }
                if (string.IsNullOrWhiteSpace(a_host))
                {
                    return Task.FromResult(ATOperationResult<ATGuid>.Failure("The satellite needs a host."));
                }
                if (m_satellites.Any(l_e => string.Equals(l_e.Info.SatelliteHost, a_host.Trim(), StringComparison.OrdinalIgnoreCase) && l_e.Info.SatellitePort == a_port))
                {
                    return Task.FromResult(ATOperationResult<ATGuid>.Failure($"A satellite at {a_host.Trim()}:{a_port} already exists."));
                }
                l_guid = ATGuid.NewGuid();
                m_satellites.Add(new Entry
                {
                    Guid = l_guid,
                    State = States.Adding,
                    Message = string.Empty,
                    Info = new SMSatelliteInfoXcc
                    {
                        SatelliteName = a_name.Trim(),
                        SatelliteDescription = a_description ?? string.Empty,
                        SatelliteHost = a_host.Trim(),
                        SatellitePort = a_port,
                        ConnectionState = ATConnectionState.Disconnected
                    }
                });
                WriteLog(l_guid, "satellite", $"Added {a_name.Trim()} at {a_host.Trim()}:{a_port}");
            }
            return Task.FromResult(ATOperationResult<ATGuid>.Success(l_guid));
        }

        /// <summary>
        /// Adding -> TryAssign at once; then Failure when the appliance refuses the root password
        /// (an empty one), else SatelliteReady and on through the software update and the
        /// installation to Running.
        /// </summary>
        public Task StartAssign(ATGuid a_satelliteGuid, string a_rootPassword)
        {
            int l_run = Begin(a_satelliteGuid, States.TryAssign, States.Adding);
            return Task.Run(async () =>
            {
                await Task.Delay(m_step);
                if (string.IsNullOrWhiteSpace(a_rootPassword))
                {
                    Move(a_satelliteGuid, l_run, States.Failure, "The satellite refused the root password.");
                    return;
                }
                if (!Move(a_satelliteGuid, l_run, States.SatelliteReady, string.Empty))
                {
                    return;
                }
                foreach (var l_state in s_installSteps)
                {
                    await Task.Delay(m_step);
                    if (!Move(a_satelliteGuid, l_run, l_state, string.Empty))
                    {
                        return;
                    }
                }
            });
        }

        /// <summary>
        /// From Stopped or Failure: Starting at once, then Running.
        /// </summary>
        public Task Start(ATGuid a_satelliteGuid)
        {
            int l_run = Begin(a_satelliteGuid, States.Starting, States.Stopped, States.Failure);
            return Later(a_satelliteGuid, l_run, States.Running);
        }

        /// <summary>
        /// From Running or Starting: Stopping at once, then Stopped; while stopping nothing more.
        /// </summary>
        public Task Stop(ATGuid a_satelliteGuid)
        {
            lock (m_sync)
            {
                if (Find(a_satelliteGuid).State == States.Stopping)
                {
                    return Task.CompletedTask;
                }
            }
            int l_run = Begin(a_satelliteGuid, States.Stopping, States.Running, States.Starting);
            return Later(a_satelliteGuid, l_run, States.Stopped);
        }

        /// <summary>
        /// Releases the satellite: Removing at once, then gone.
        /// </summary>
        public Task StartUnassign(ATGuid a_satelliteGuid)
        {
            return RemoveSatellite(a_satelliteGuid);
        }

        /// <summary>
        /// Removing at once, then the satellite and its log folder are gone. Allowed while not
        /// installing, starting, stopping or already removing.
        /// </summary>
        public Task RemoveSatellite(ATGuid a_satelliteGuid)
        {
            int l_run = Begin(a_satelliteGuid, States.Removing, s_removable);
            return Task.Run(async () =>
            {
                await Task.Delay(m_step);
                lock (m_sync)
                {
                    var l_entry = m_satellites.FirstOrDefault(l_e => l_e.Guid == a_satelliteGuid);
                    if (l_entry == null || l_entry.Run != l_run)
                    {
                        return;
                    }
                    m_satellites.Remove(l_entry);
                    var l_folder = SatelliteFolder(a_satelliteGuid);
                    if (System.IO.Directory.Exists(l_folder))
                    {
                        System.IO.Directory.Delete(l_folder, true);
                    }
                }
                SatelliteStateChanged?.Invoke(a_satelliteGuid, new StateChangedEventArgs(States.Removing, States.Unknown));
            });
        }

        /// <summary>
        /// Changes name, description and the monitoring switch; the name must not be empty.
        /// </summary>
        public Task Modify(ATGuid a_satelliteGuid, string a_name, string a_description, bool a_isMonitoringActive)
        {
            if (string.IsNullOrWhiteSpace(a_name))
            {
                throw new InvalidOperationException("The satellite needs a name.");
            }
            lock (m_sync)
            {
                var l_info = Find(a_satelliteGuid).Info;
                l_info.SatelliteName = a_name.Trim();
                l_info.SatelliteDescription = a_description ?? string.Empty;
                l_info.IsMonitoringActive = a_isMonitoringActive;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Applies the monitoring switch on the appliance; fails when the satellite is not
        /// connected.
        /// </summary>
        public Task SetMonitoring(ATGuid a_satelliteGuid)
        {
            lock (m_sync)
            {
                var l_entry = Find(a_satelliteGuid);
                if (l_entry.Info.ConnectionState != ATConnectionState.Connected)
                {
                    return Task.FromException(new InvalidOperationException($"The satellite {l_entry.Info.SatelliteName} is not connected."));
                }
                WriteLog(a_satelliteGuid, "satellite", l_entry.Info.IsMonitoringActive ? "Monitoring switched on" : "Monitoring switched off");
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// The files under the satellite's log folder; the component is the first sub-folder.
        /// </summary>
        public Task<List<SMFileInfo>> GetAllLogFiles(ATGuid a_satelliteGuid)
        {
            string l_folder;
            lock (m_sync)
            {
                Find(a_satelliteGuid);
                l_folder = SatelliteFolder(a_satelliteGuid);
            }
            var l_files = new List<SMFileInfo>();
            if (System.IO.Directory.Exists(l_folder))
            {
                foreach (var l_path in System.IO.Directory.EnumerateFiles(l_folder, "*", SearchOption.AllDirectories).OrderBy(p => p, StringComparer.Ordinal))
                {
                    var l_relative = Path.GetRelativePath(l_folder, l_path);
                    var l_dir = Path.GetDirectoryName(l_relative);
                    l_files.Add(new SMFileInfo
                    {
                        ComponentName = string.IsNullOrEmpty(l_dir) ? Path.GetFileNameWithoutExtension(l_path) : l_dir.Split(Path.DirectorySeparatorChar)[0],
                        FilePath = l_path,
                        CreationTime = File.GetCreationTime(l_path)
                    });
                }
            }
            return Task.FromResult(l_files);
        }

        /// <summary>
        /// The content of one of the satellite's log files in a seekable stream.
        /// </summary>
        public Task<Stream> DownloadFile(ATGuid a_satelliteGuid, string a_filePath)
        {
            var l_path = string.IsNullOrEmpty(a_filePath) ? string.Empty : Path.GetFullPath(a_filePath);
            if (!GetAllLogFiles(a_satelliteGuid).Result.Any(l_f => l_f.FilePath == l_path))
            {
                throw new FileNotFoundException($"The satellite has no log file '{a_filePath}'.", a_filePath);
            }
            var l_content = new MemoryStream();
            using (var l_file = new FileStream(l_path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                l_file.CopyTo(l_content);
            }
            l_content.Position = 0;
            return Task.FromResult<Stream>(l_content);
        }

        /// <summary>
        /// Deletes, per component, every file but the newest (<paramref name="a_recent"/>) or
        /// only the newest, active one.
        /// </summary>
        public Task DeleteLogFiles(ATGuid a_satelliteGuid, bool a_recent)
        {
            var l_files = GetAllLogFiles(a_satelliteGuid).Result;
            lock (m_sync)
            {
                foreach (var l_component in l_files.GroupBy(l_f => l_f.ComponentName))
                {
                    var l_ordered = l_component.OrderBy(l_f => l_f.CreationTime).ThenBy(l_f => l_f.FilePath, StringComparer.Ordinal).ToList();
                    var l_delete = a_recent ? l_ordered.Take(l_ordered.Count - 1) : l_ordered.Skip(l_ordered.Count - 1);
                    foreach (var l_file in l_delete)
                    {
                        File.Delete(l_file.FilePath);
                    }
                }
            }
            return Task.CompletedTask;
        }

        private Entry Find(ATGuid a_satelliteGuid)
        {
            return m_satellites.FirstOrDefault(l_e => l_e.Guid == a_satelliteGuid)
                ?? throw new InvalidOperationException($"There is no satellite {a_satelliteGuid}.");
        }

        /// <summary>
        /// Moves the satellite at once to <paramref name="a_newState"/> when its state is one of
        /// <paramref name="a_allowed"/>, else throws; returns the number of the new run, which
        /// ends every older pending sequence.
        /// </summary>
        private int Begin(ATGuid a_satelliteGuid, States a_newState, params States[] a_allowed)
        {
            States l_old;
            int l_run;
            lock (m_sync)
            {
                var l_entry = Find(a_satelliteGuid);
                if (!a_allowed.Contains(l_entry.State))
                {
                    throw new InvalidOperationException($"The satellite {l_entry.Info.SatelliteName} cannot change from {l_entry.State} to {a_newState}.");
                }
                l_old = l_entry.State;
                l_run = ++l_entry.Run;
                Set(l_entry, a_newState, string.Empty);
            }
            SatelliteStateChanged?.Invoke(a_satelliteGuid, new StateChangedEventArgs(l_old, a_newState));
            return l_run;
        }

        private Task Later(ATGuid a_satelliteGuid, int a_run, States a_newState)
        {
            return Task.Run(async () =>
            {
                await Task.Delay(m_step);
                Move(a_satelliteGuid, a_run, a_newState, string.Empty);
            });
        }

        /// <summary>
        /// Moves the satellite when run <paramref name="a_run"/> is still its latest; false when
        /// the satellite is gone or another call took over.
        /// </summary>
        private bool Move(ATGuid a_satelliteGuid, int a_run, States a_newState, string a_message)
        {
            States l_old;
            lock (m_sync)
            {
                var l_entry = m_satellites.FirstOrDefault(l_e => l_e.Guid == a_satelliteGuid);
                if (l_entry == null || l_entry.Run != a_run)
                {
                    return false;
                }
                l_old = l_entry.State;
                Set(l_entry, a_newState, a_message);
            }
            SatelliteStateChanged?.Invoke(a_satelliteGuid, new StateChangedEventArgs(l_old, a_newState));
            return true;
        }

        private void Set(Entry a_entry, States a_newState, string a_message)
        {
            WriteLog(a_entry.Guid, s_pbxStates.Contains(a_newState) ? "pbx" : "satellite", $"{a_entry.State} -> {a_newState} {a_message}".TrimEnd());
            a_entry.State = a_newState;
            a_entry.Message = a_message;
            a_entry.Info.ConnectionState = s_disconnected.Contains(a_newState) ? ATConnectionState.Disconnected : ATConnectionState.Connected;
            if (a_newState == States.SatelliteReady)
            {
                var l_version = typeof(SatelliteManagerStandIn).Assembly.GetName().Version.ToString();
                a_entry.Info.NtpServer = Dns.GetHostName();
                a_entry.Info.BridgeVersion = l_version;
                a_entry.Info.SatelliteVersion = l_version;
                a_entry.Info.NetworkInterfaces = new List<SMSatelliteNetworkInterface> { new SMSatelliteNetworkInterface { Name = "eth0", IpV4 = a_entry.Info.SatelliteHost } };
            }
        }

        /// <summary>
        /// Appends a line to today's file of a component: "pbx" for the PBX's start and stop,
        /// "satellite" for the rest.
        /// </summary>
        private void WriteLog(ATGuid a_satelliteGuid, string a_component, string a_line)
        {
            var l_folder = Path.Combine(SatelliteFolder(a_satelliteGuid), a_component);
            System.IO.Directory.CreateDirectory(l_folder);
            var l_now = DateTime.Now;
            File.AppendAllText(Path.Combine(l_folder, $"{a_component}_{l_now:yyyyMMdd}.log"), $"{l_now:yyyy-MM-dd HH:mm:ss.fff} {a_line}{Environment.NewLine}");
        }

        private string SatelliteFolder(ATGuid a_satelliteGuid)
        {
            return Path.Combine(m_folder, a_satelliteGuid.ToString());
        }
    }
}
