/*
 * Offers a visible action that opens the PBX log viewer page in a new window on the client. All of
 * the work is done by the ClientScript property, so Execute only returns success and GetParameter
 * supplies nothing.
 */
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Config.Telephony.Visualisation
{
    [ATVisualActionLogging(LoggingEnabled = false)]
    [ATVisualActionType(ActionType = ATVisualActionTypes.Selection, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Viewing)]
    internal class ActionSatelliteShowLogFiles : ATVisualAction
    {
        public override string ActionID
        {
            get { return "Satellite.ActionIdShowLogfiles"; }
        }

        public override string DisplayName
        {
            get { return ResX.Ids_ActionCTILogsShowLogfiles; }
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            return new ATVisualActionResultOk();
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
        {
            var info = new ATVisualActionInfo(ActionID, DisplayName);
            // The script opens PBXLogs.aspx with the %ID% placeholder in its query string. It ends
            // with return false, which stops the browser's default handling of the click.
            info.AddProperty("ClientScript", "EhxBase.OpenWindow('WebConfigurationTelephony/PBXLogs.aspx?aid=pbx&id=%ID%','',0,0,768,1024,true,true,true,true);return false;");
            info.AddProperty("DisplayStyle", Visualization.ATVisualServices.EnDisplayStyle.popup);

            return info;
        }

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            return null;
        }
    }
}
