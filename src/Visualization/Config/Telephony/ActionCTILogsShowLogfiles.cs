/*
 * Provides a button-style show action that does its work in the client: GetActionInfo attaches a
 * script that opens a window on a logs page, while Execute returns success without touching any
 * server state and GetParameter supplies no parameter object.
 */
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Config.Base;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	[ATVisualActionTypeAttribute(ActionType=ATVisualActionTypes.Show, ActionAuthorizationLevel=ATVisualActionAuthorizationLevels.Regular)]
	[ATVisualActionLoggingAttribute(LoggingEnabled=false)]
	internal class ActionCTILogsShowLogfiles : ATVisualAction
	{
		internal ActionCTILogsShowLogfiles() {}
		
		public override string ActionID 
		{
			get {return "CTILog.Container.ActionShowLogfiles"; }
		}
		
		public override string DisplayName
		{
			get {return CALBEREL.Atlas.Config.Base.ResX.Ids_ActionCTILogsShowLogfiles; }
		}

		public override IATVisualActionResult Execute(string a_containerID, string a_objectID , IATVisualParamObject	a_param)
		{
			return new ATVisualActionResultOk();
		}

		public override ATVisualActionInfo GetActionInfo( string a_objectID, string a_objectType, object a_objectInfo)
		{
			ATVisualActionInfo aInfo = new ATVisualActionInfo(ActionID, DisplayName);
			// The script text carries the literal token %ID% in its query string and ends with
			// return false; the window arguments are passed exactly as written here.
			aInfo.AddProperty((string) ATVisualActionInfoExtensions.PropIDs.ClientScript,"EhxBase.OpenWindow('WebConfigurationTelephony/PBXLogs.aspx?aid=cti&id=%ID%','',0,0,768,1024,true,true,true,true);return false;");
            aInfo.AddProperty((string)ATVisualActionInfoExtensions.PropIDs.DisplayStyle, ATVisualServices.EnDisplayStyle.Button);
			return aInfo;
		}

		public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
		{
			return null;
		}
	}
}
