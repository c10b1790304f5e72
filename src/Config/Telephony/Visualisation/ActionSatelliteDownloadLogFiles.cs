/*
 * Collects a satellite's log files for one day, zips them into a temporary file and returns a path
 * and a one-time download link. Execute lists all log files and groups them by component.
 * Depending on WholeDay it takes either the newest file of each component or every file from that
 * day. Each file is streamed from the satellite into a zip entry. DataPath is then set on the
 * incoming param object, and DataUri is set too when a data transfer manager resolves. That param
 * object is returned, and any error becomes an error result carrying the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Compression;
using System.IO;
using CALBEREL.Atlas.Satellite;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Connection.DataTransfer;
using CALBEREL.Atlas.Visualization.Config.Telephony;
using CALBEREL.Atlas.Security;

namespace CALBEREL.Atlas.Config.Telephony.Visualisation
{
  /// <summary>
  /// ActionSatelliteDownloadLogFiles
  /// </summary>
  [ATVisualActionLogging(LoggingEnabled = false)]
  [ATVisualActionType(ActionType = ATVisualActionTypes.EXECUTE, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.ANONYM)]
  internal class ActionSatelliteDownloadLogFiles : ATVisualAction
  {
    /// <summary>
    /// Action command name
    /// </summary>
    /// <value>'Satellite.ActionIdDownloadLogFiles</value>
    public override string ActionID => "Satellite.ActionIdDownloadLogFiles";
    public override string DisplayName => string.Empty;

    /// <summary>
    /// called to execute command.
    /// </summary>
    /// <param name="a_containerID">Objektcontainerbezeichner</param>
    /// <param name="a_objectID">Ausgewähltes Objekt</param>
    /// <param name="a_param">Editierbare Eigenschaften des Objekts</param>
    /// <returns>Rückmeldung IATVisualActionResult</returns>
    public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
    {
      // Any other param type returns ok unchanged, with nothing downloaded.
      if (!(a_param is CFGPBXLogsDownloadLogfiles pbxLogsDownloadLogfiles))
      {
        return new ATVisualActionResultOk(a_param);
      }

      try
      {
        ISatelliteManager satMan = Base.Satellite.SatelliteManager;
        List<SMFileInfo> logFilesInfoDTOs = satMan.GetAllLogFiles(pbxLogsDownloadLogfiles.GuidPBX).Result;

        // Only the date part is compared; with no date given, today's local date is used.
        DateTime logsDate = pbxLogsDownloadLogfiles.CreationDate?.Date ?? DateTime.Today;

        var logsGroupedByComponent = logFilesInfoDTOs.GroupBy(f => f.ComponentName);
        IEnumerable<string> componentLogFilesPaths;
        // Example: a component with files at 08:00 and 14:00 on the date and one from the day
        // before gives only the 14:00 file here, but both same-day files with WholeDay set.
        if (!pbxLogsDownloadLogfiles.WholeDay)
        {
          // LastOrDefault yields null for a component with no file that day; those nulls are
          // dropped below.
          componentLogFilesPaths =
            logsGroupedByComponent.Select(f => f
                                          .Where(l => l.CreationTime.Date.Equals(logsDate))
                                          .OrderBy(l => l.CreationTime)
                                          .LastOrDefault()?.FilePath);
        }
        else
        {
          componentLogFilesPaths =
            logsGroupedByComponent.SelectMany(f => f
                                              .Where(l => l.CreationTime.Date.Equals(logsDate))
                                              .Select(l => l.FilePath));
        }

        // Materialised once, so the grouping query does not run again while the archive is being
        // written.
        var logsToDownload = componentLogFilesPaths.Where(l => l != null).ToList();
        // The name carries the time to the second and a unique suffix, so each download has its
        // own file.
        var archivePath = Path.Combine(Path.GetTempPath(), $"XPhoneConnect_SatelliteTrace_{DateTime.Now:yyyy_MM_dd_HH_mm_ss}_{Guid.NewGuid():N}.zip");

        // With leaveOpen true, disposing the archive writes the zip directory without closing the
        // stream; the outer using closes the file afterwards. If no logs match, an empty archive
        // is still written.
        using (var zipToSave = new FileStream(archivePath, FileMode.Create))
        using (var archive = new ZipArchive(zipToSave, ZipArchiveMode.Create, true))
        {
          foreach (string logFilePath in logsToDownload)
          {
            // Each file is downloaded and fully copied before the next entry is opened; entries
            // are named by file name only.
            using (var destEntryStream = archive.CreateEntry(Path.GetFileName(logFilePath), CompressionLevel.Optimal).Open())
            using (var sourceLogStream = satMan.DownloadFile(pbxLogsDownloadLogfiles.GuidPBX, logFilePath).Result)
                sourceLogStream.CopyTo(destEntryStream);
          }
        }

        if (File.Exists(archivePath))
        {
          pbxLogsDownloadLogfiles.DataPath = archivePath;

          // DataUri is set only when the manager resolves to a non-null interface; otherwise it
          // keeps its incoming value.
          if (ATObjectFactory.Instance.Resolve<IDataTransferManager>(true).Interface is { } dtm)
          {
            // The ticket expires five minutes after creation and is bound to the current user.
            pbxLogsDownloadLogfiles.DataUri = dtm.CreateOneTimeDownloadTicket(
              new DownloadTicketDataByFilename
              {
                ExpirationDateInUtc = DateTime.UtcNow.AddMinutes(5),
                FullFilename = archivePath,
                UserToAccess = ATAuthenticationServices.ClientIdentity.UserGuid.Guid
              });
          }
        }
        else
        {
          pbxLogsDownloadLogfiles.DataPath = null;
          pbxLogsDownloadLogfiles.DataUri = null;
        }
      }
      catch (ATSecurityException ex)
      {
        // Security exceptions report GetExceptionMessage rather than Message.
        return new ATVisualActionResultError(new ATVisualParamObjectError(ex.GetExceptionMessage()));
      }
      catch (Exception ex)
      {
        return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
      }

      return new ATVisualActionResultOk(a_param);
    }

    /// <summary>
    /// Returns information on the current action
    /// </summary>
    /// <param name="a_objectID">Selected object</param>
    /// <param name="a_objectType">current visualisation state as Indication for the action</param>
    /// <param name="a_objectInfo">view-specific info object </param>
    /// <returns>Status information on the action</returns>
    public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
    {
      ATVisualActionInfo ret = new ATVisualActionInfo(this.ActionID, this.DisplayName);

      ret.AddProperty("Hidden", true);

      return ret;
    }


    /// <summary>
    /// return visualisation parameter
    /// </summary>
    /// <param name="a_containerID">Container-ID</param>
    /// <param name="a_objectID">Object-ID</param>
    /// <returns></returns>
    public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
    {
      return null;
    }

  }
}
