using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CALBEREL.Atlas.Satellite.StateMachine;

namespace CALBEREL.Atlas.Satellite
{
    /// <summary>
    /// Manages the satellites (remote appliances that run a PBX for this server): adding,
    /// assignment, start, stop, removal and their log files.
    /// </summary>
    public interface ISatelliteManager
    {
        /// <summary>
        /// Raised on every state change of a satellite; the sender is the boxed satellite ATGuid.
        /// </summary>
        event EventHandler<StateChangedEventArgs> SatelliteStateChanged;

        /// <summary>
        /// The IDs of all satellites.
        /// </summary>
        List<ATGuid> GetSatellites();

        /// <summary>
        /// Data and state of a satellite; throws for an unknown ID.
        /// </summary>
        SMStatefulSatelliteInfo GetSatelliteInfo(ATGuid a_satelliteGuid);

        /// <summary>
        /// True when the ID belongs to a satellite.
        /// </summary>
        bool HasSatellite(ATGuid a_satelliteGuid);

        /// <summary>
        /// Adds a satellite in state Adding; the result carries its new ID or why it was refused.
        /// </summary>
        Task<ATOperationResult<ATGuid>> TryAddSatellite(string a_name, string a_description, string a_host, int a_port);

        /// <summary>
        /// Starts assigning an added satellite with its root password; the outcome is the state
        /// change out of TryAssign. Throws when the state does not allow it.
        /// </summary>
        Task StartAssign(ATGuid a_satelliteGuid, string a_rootPassword);

        /// <summary>
        /// Starts the satellite's PBX. Throws when the state does not allow it.
        /// </summary>
        Task Start(ATGuid a_satelliteGuid);

        /// <summary>
        /// Stops the satellite's PBX. Throws when the state does not allow it.
        /// </summary>
        Task Stop(ATGuid a_satelliteGuid);

        /// <summary>
        /// Releases the satellite from this server and removes it. Throws when the state does not
        /// allow it.
        /// </summary>
        Task StartUnassign(ATGuid a_satelliteGuid);

        /// <summary>
        /// Removes the satellite; the task ends when it is gone.
        /// </summary>
        Task RemoveSatellite(ATGuid a_satelliteGuid);

        /// <summary>
        /// Changes name, description and the monitoring switch.
        /// </summary>
        Task Modify(ATGuid a_satelliteGuid, string a_name, string a_description, bool a_isMonitoringActive);

        /// <summary>
        /// Applies the monitoring switch on the satellite; fails with InvalidOperationException
        /// when the satellite is not reached.
        /// </summary>
        Task SetMonitoring(ATGuid a_satelliteGuid);

        /// <summary>
        /// The satellite's log files.
        /// </summary>
        Task<List<SMFileInfo>> GetAllLogFiles(ATGuid a_satelliteGuid);

        /// <summary>
        /// A seekable stream with the content of one of the satellite's log files.
        /// </summary>
        Task<Stream> DownloadFile(ATGuid a_satelliteGuid, string a_filePath);

        /// <summary>
        /// Deletes log files: with <paramref name="a_recent"/> the older files of each component,
        /// else the active (newest) file of each component.
        /// </summary>
        Task DeleteLogFiles(ATGuid a_satelliteGuid, bool a_recent);
    }
}
