/*
 * Deletes every PBX line except the conferencing line, as a container action that stays hidden
 * unless the config file enables it. Execute reads the telephony config manager and captures the
 * admin's full name and superadmin role. It then starts a background task and returns success at
 * once, so the caller never sees deletion errors. The task writes a Begin log entry, queries all
 * lines, deletes each one apart from the conferencing line, and writes a Finish entry.
 */
using System;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
  [ATVisualActionType(ActionType = ATVisualActionTypes.Delete, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.client, IsContainerAction = true)]
  [ATVisualActionLogging(LoggingEnabled = false)]
  internal class ActionLineDeleteAll : ATVisualAction
  {
    internal ActionLineDeleteAll() { }

    public override string ActionID
    {
      get { return "LineContainer.ActionIdDeleteAll"; }
    }

    public override string DisplayName
    {
      get { return ResX.Ids_ActionLineContainerDeleteAll; }
    }

    public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
    {
      try
      {
        // If the manager or its line manager is null, no task starts and Execute still returns
        // success.
        var manager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
        if (manager is { PBXLineManager: not null })
        {
          var pbxLineManager = manager.PBXLineManager;

          // Name and role are read here, on the request thread, and reach the task through the
          // closure, so both log entries use the values from the time of the request.
          var admin = ATAuthenticationServices.ClientIdentity.Fullname;
          var roleSuperadmin = Administrator.HasRoleSuperadmin;

          System.Threading.Tasks.Task.Run(() =>
          {
            try
            {
              ATVisualActionLogging.Log(ActionID, admin, ResX.Ids_LineDeleteAll_Begin, ResX.Ids_ConfigurationDisplayName + " > " + ResX.Ids_DisplayNameCTIContainer + " > " + ResX.Ids_LineContainerDisplayText, null, roleSuperadmin);

              var conferencingLine = CALBEREL.Atlas.Config.Base.Telephony.ConferencingLine;

              var result = pbxLineManager.Query(ATTPBXLineQueryParam.id, null);
              foreach (ATTPBXLineObjectSerial obj in result)
              {
                try
                {
                  // exclude the conferencing line
                  if (conferencingLine == null || !conferencingLine.Guid.Equals(obj.Guid))
                  {
                    // A null conferencing line means nothing is excluded, and every queried line
                    // is deleted.
                    pbxLineManager.Delete(obj.Guid);
                  }
                }
                catch (Exception ex)
                {
                  // A failed delete is only logged, so the loop goes on with the remaining lines.
                  LogConfig.Generic.LOG_ERROR("ActionLineDeleteAll.Execute.Delete", ex);
                }
              }
            }
            catch (Exception ex)
            {
              LogConfig.Generic.LOG_ERROR("ActionLineDeleteAll.Execute.Query", ex);
            }
            finally
            {
              // This runs even when the query throws, so every Begin entry gets a matching Finish
              // entry.
              ATVisualActionLogging.Log(ActionID, admin, ResX.Ids_LineDeleteAll_Finish, ResX.Ids_ConfigurationDisplayName + " > " + ResX.Ids_DisplayNameCTIContainer + " > " + ResX.Ids_LineContainerDisplayText, null, roleSuperadmin);
            }
          });
        }
      }
      catch (ATSecurityException secEx)
      {
        // Only failures that happen before the task starts reach these handlers, because
        // exceptions inside the task are caught and logged there.
        return new ATVisualActionResultError(new ATVisualParamObjectError(secEx.GetExceptionMessage()));
      }
      catch (Exception ex)
      {
        LogConfig.Generic.LOG_ERROR("ActionLineDeleteAll.Execute", ex);
        return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
      }

      return new ATVisualActionResultOk();
    }

    public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
    {
      var info = new ATVisualActionInfo(ActionID, DisplayName);
      info.AddProperty("ConfirmText", ResX.Ids_ConfirmDeleteLineAll);
      info.AddProperty("DisplayStyle", ATVisualServices.EnDisplayStyle.Text);
      // Without EnableDeleteAllLines the action info is still returned, but it is marked Hidden.
      if (!ATConfigFile.EnableDeleteAllLines) info.AddProperty("Hidden", true);
      return info;
    }

    public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
    {
      return null;
    }
  }
}
