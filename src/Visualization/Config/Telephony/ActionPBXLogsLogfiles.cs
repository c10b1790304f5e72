/*
 * Lists PBX log files for a hidden, client-only action. For a CFGPBXLogsLogfiles parameter,
 * Execute fills param.Logs by calling ATTAdmin.FindPBXLog with the time, whole-day and find-all
 * options from the parameter. It does this either for one PBX or for every PBX, then returns the
 * same parameter with Ok.
 */
using System;
using System.Linq;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
  [ATVisualActionType(ActionType = ATVisualActionTypes.ClientOnly, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.client)]
  [ATVisualActionLogging(LoggingEnabled = false)]
  internal class ActionPBXLogsLogfiles : ATVisualAction
  {
    internal ActionPBXLogsLogfiles() { }

    public override string ActionID
    {
      get { return "PBX.ActionIdLogsLogfiles"; }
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
        if (a_param is CFGPBXLogsLogfiles param)
        {
          using(var admin = new ATTAdmin(ATObjectFactory.Instance.ServerObjects))
          {
            if (param.GuidPBX.HasValue)
            {
              // Each entry is the PBX guid as a string, followed by the three fields FindPBXLog
              // returns, so entries from different PBXs stay apart when the lists are merged.
              param.Logs = admin.FindPBXLog(param.GuidPBX.Value, param.Time, param.WholeDay, param.FindAll).Select(i => new Tuple<string, string,string, DateTime>(param.GuidPBX.Value.ToString(), i.Item1, i.Item2, i.Item3)).ToArray();
              // NamePBX is set only here; the all-PBX branch leaves it as it came.
              param.NamePBX = ConfigVisTelephonyServices.GetPBXName(param.GuidPBX.Value);
            }
            else
            {
              // With no PBX given, all PBXs are queried, sorted by name, and their logs joined in
              // that order, so each PBX's files come together. An empty PBX list gives an empty
              // Logs array.
              param.Logs = ConfigVisTelephonyServices.GetTelephonyConfigManager().PBXManager.Query(ATTPBXQueryParam.id, string.Empty).
                Cast<ATTPBXObjectSerial>()
                .OrderBy(i=>i.Name).SelectMany(p => admin.FindPBXLog(p.Guid, param.Time, param.WholeDay, param.FindAll).Select(i => new Tuple<string, string,string, DateTime>(p.Guid.ToString(), i.Item1, i.Item2, i.Item3))).ToArray();
            }      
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
