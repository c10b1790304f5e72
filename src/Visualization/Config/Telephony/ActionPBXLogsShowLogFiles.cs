/*
 * Adds a menu entry that opens the PBX logs page in a new window. The work happens in the browser
 * through the ClientScript property, so Execute does nothing and returns Ok.
 */
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
  [ATVisualActionLogging(LoggingEnabled = false)]
  [ATVisualActionType(ActionType = ATVisualActionTypes.ClientOnly,
       ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.client)]
  internal class ActionPBXLogsShowLogFiles : ATVisualAction
  {
    internal ActionPBXLogsShowLogFiles() { }

    public override string ActionID
    {
      get { return "PBX.ActionIdLogsShowLogfiles"; }
    }

    public override string DisplayName
    {
      get { return ResX.Ids_ActionCTILogsShowLogfiles; }
    }


    public override IATVisualActionResult Execute(string a_containerID, string a_objectID,
                                                  IATVisualParamObject a_param)
    {            
      return new ATVisualActionResultOk();
    }

    public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
    {
      var info = new ATVisualActionInfo(ActionID, DisplayName);

      // The script opens PBXLogs.aspx with aid=pbx and the %ID% token in its query, then returns
      // false.
      info.AddProperty("ClientScript", "EhxBase.OpenWindow('WebConfigurationTelephony/PBXLogs.aspx?aid=pbx&id=%ID%','',0,0,768,1024,true,true,true,true);return false;");
      info.AddProperty("DisplayStyle", ATVisualServices.EnDisplayStyle.Text);

      return info;
    }

    public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
    {
      return null;
    }
  }
}
