/*
 * Edits an existing dial parameter record by handing both halves to ActionDialParamPropertyBase:
 * GetParameter loads the record for the object ID through the static GetDialParam, and Execute
 * saves the edited parameter through SaveAsDialParamSerial. GetActionInfo marks it as the default
 * action and shows it as a button.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Security;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	[ATVisualActionTypeAttribute(ActionType=ATVisualActionTypes.Properties, ActionAuthorizationLevel=ATVisualActionAuthorizationLevels.Regular)]
    internal class ActionDialParamProperty : ActionDialParamPropertyBase
	{
		#region ATVisualAction
		internal ActionDialParamProperty() {}

		public override string ActionID
		{
			get{return "DialParam.ActionIdProperty";}
		}

		public override string DisplayName
		{
			get{return CALBEREL.Atlas.Config.Base.ResX.Ids_ActionDialParamProperty;}
		}

		public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
		{
			IATTConfigManager telephonyConfigManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
			// The telephony configuration manager is looked up on each call and handed to the base
			// helper.
			return ActionDialParamPropertyBase.GetDialParam(a_objectID, telephonyConfigManager);
		}

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
        {
            ATVisualActionInfo aInfo = new ATVisualActionInfo(ActionID, DisplayName);
            // The DefaultAction flag is passed as the string "true", not as a boolean.
            aInfo.AddProperty((string)ATVisualActionInfoExtensions.PropIDs.DefaultAction, "true");
            aInfo.AddProperty((string)ATVisualActionInfoExtensions.PropIDs.DisplayStyle, ATVisualServices.EnDisplayStyle.Button);
            return aInfo;
        }

		public override IATVisualActionResult Execute(string a_containerID, string a_objectID , IATVisualParamObject	a_param)
		{
			return SaveAsDialParamSerial(a_objectID, a_param);
		}
		#endregion
	}
}
