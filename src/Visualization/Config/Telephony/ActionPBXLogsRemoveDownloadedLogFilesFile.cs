/*
 * Deletes one downloaded PBX log file, for a hidden action that receives the path as an
 * ATVisualParamString. Execute returns Ok both when it deletes the file and when the path fails a
 * check; only exceptions become error results.
 */
using System;
using System.IO;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
  [ATVisualActionType(ActionType = ATVisualActionTypes.Delete,
       ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.client)]
  [ATVisualActionLogging(LoggingEnabled = false)]
  internal class ActionPBXLogsRemoveDownloadedLogFilesFile : ATVisualAction
  {
    internal ActionPBXLogsRemoveDownloadedLogFilesFile() { }

    public override string ActionID
    {
      get { return "PBX.ActionIdLogsRemoveDownloadedLogFilesFile"; }
    }

    public override string DisplayName
    {
      get { return string.Empty; }
    }


    public override IATVisualActionResult Execute(string a_containerID, string a_objectID,
                                                  IATVisualParamObject a_param)
    {
      try
      {        
        // Only a PBX log download is removed: a file of its prefix directly in the temp folder, where
        // ATTAdmin.DownloadPBXLog writes it.
        string path = a_param is ATVisualParamString file && !string.IsNullOrEmpty(file.Value) ? Path.GetFullPath(file.Value) : null;
        // GetFullPath has already resolved parts such as "..", so a path that climbs out of the
        // temp folder fails here. GetTempPath ends in a separator, so its GetDirectoryName is the
        // temp folder itself: for C:\Temp\ it is C:\Temp, which equals the directory of
        // C:\Temp\file. The directory compare is exact and case-sensitive.
        if (path != null && Path.GetDirectoryName(path) == Path.GetDirectoryName(Path.GetTempPath()) && Path.GetFileName(path).StartsWith(ATTAdmin.PBXLogDownloadPrefix, StringComparison.Ordinal) && File.Exists(path))
        {
          File.Delete(path);
        }
      }
      catch (ATSecurityException secEx)
      {
        return new ATVisualActionResultError(new ATVisualParamObjectError(secEx.GetExceptionMessage()));
      }
      catch (Exception ex)
      {
        return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
      }

      return new ATVisualActionResultOk();
    }

    public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
    {
      var info = new ATVisualActionInfo(ActionID, DisplayName);
      info.AddProperty("Hidden", true);
      return info;
    }

    public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
    {
      return null;
    }
  }
}
