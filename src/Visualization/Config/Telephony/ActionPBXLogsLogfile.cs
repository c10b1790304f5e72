/*
 * Returns the tail of one PBX log file as text, for a hidden, client-only action. For a
 * CFGPBXLogsLogfile parameter, Execute asks the server to flush that PBX's log and waits one
 * second. It then checks that exactly one known log file of that PBX has the requested path, and
 * only then reads the file. The text goes into param.Log, with a missing-or-empty message as the
 * fallback, and the parameter is returned with Ok.
 */
using System;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Visualization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
  [ATVisualActionType(ActionType = ATVisualActionTypes.ClientOnly,
       ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.client)]
  [ATVisualActionLogging(LoggingEnabled = false)]
  internal class ActionPBXLogsLogfile : ATVisualAction
  {
    internal ActionPBXLogsLogfile() { }

    public override string ActionID
    {
      get { return "PBX.ActionIdLogsLogfile"; }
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
        if (a_param is CFGPBXLogsLogfile param)
        {
          Tuple<string, string, DateTime>[] result = null;
                    
          using (var admin = new ATTAdmin(ATObjectFactory.Instance.ServerObjects))
          {
            admin.FlushPBXLog(param.GuidPBX);
            // Task.Delay(1000) followed by .Result blocks the calling thread for about one second
            // before the lookup runs, and the path match ignores case.
            result = Task.Delay(1000).ContinueWith(t => admin.FindPBXLog(param.GuidPBX, null, false, true).Where(i => string.Equals(i.Item2, param.Path, StringComparison.InvariantCultureIgnoreCase)).ToArray()).Result;
          }
          
          param.Log = string.Empty;
          // No match, or more than one match, leaves Log empty, which leads to the fallback
          // message.
          if (result.Length.Equals(1) && File.Exists(param.Path))
          {
            var reader = new FileInfo(param.Path);
            // FileShare.ReadWrite lets the file open while another process still has it open for
            // writing.
            using (var fs = reader.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var sr = new StreamReader(fs))
            {
              // Only the last half of MaxLength, in bytes, is read: MaxLength 20000 gives 10000,
              // so a 50000-byte file is read from byte 40000 on. A value of 0, or one not below
              // the file length, reads the whole file.
              int seekbyte = (int)(param.MaxLength * 0.5);
              
              if (seekbyte > 0 && seekbyte < reader.Length)
              {
                sr.BaseStream.Seek(-seekbyte, SeekOrigin.End);
              }
              
              param.Log = sr.ReadToEnd();
              sr.Close();
            }
          }

          if (string.IsNullOrWhiteSpace(param.Log))
          {
            param.Log = ResX.Ids_LogfileMissingOrEmpty(param.Path);
          }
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

      return new ATVisualActionResultOk(a_param);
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
