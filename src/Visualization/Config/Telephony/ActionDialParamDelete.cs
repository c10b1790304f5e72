/*
 * Deletes one dial parameter record, named by the object ID, through the dial parameter manager of
 * the telephony configuration manager. GetActionInfo shows it as a button with a confirmation
 * text, and Execute turns every failure into an error result instead of letting it propagate.
 */
using System;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Security;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	[ATVisualActionTypeAttribute(ActionType=ATVisualActionTypes.Delete, ActionAuthorizationLevel=ATVisualActionAuthorizationLevels.Regular)]
    internal class ActionDialParamDelete : ATVisualAction
	{
		internal ActionDialParamDelete() {}

		public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
		{
			return null;
		}

		public override ATVisualActionInfo GetActionInfo( string a_objectID, string a_objectType, object a_objectInfo)
		{
			ATVisualActionInfo aInfo = new ATVisualActionInfo(ActionID, DisplayName);
			aInfo.AddProperty((string) ATVisualActionInfoExtensions.PropIDs.ConfirmText, CALBEREL.Atlas.Config.Base.ResX.Ids_ConfirmDeleteDialParam);
			aInfo.AddProperty((string)ATVisualActionInfoExtensions.PropIDs.DisplayStyle, ATVisualServices.EnDisplayStyle.Button);
			return aInfo;
		}

		public override IATVisualActionResult Execute(string a_containerID, string a_objectID , IATVisualParamObject	a_param)
		{
			try
			{
				IATTConfigManager telephonyConfigManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
				IATTDialParamManager dialParam = telephonyConfigManager.DialParamManager;
				// The object ID string is converted to an ATGuid here; if that conversion or the
				// delete throws, the general catch logs it and reports its message.
				dialParam.Delete( new ATGuid (a_objectID));
			}
			catch (ATSecurityException ex)
			{
				// Security failures are reported with their exception message but are not written
				// to the error log, unlike the general case below.
				return new ATVisualActionResultError(new ATVisualParamObjectError(ex.GetExceptionMessage()));
			}
			catch(Exception ex)
			{
				// This general catch must stay after the security catch, since C# rejects a catch
				// of Exception placed before a more specific one.
				CALBEREL.Atlas.Config.LogConfig.Generic.LOG_ERROR("ActionDialParamDelete.Execute", ex);
				return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
			}
			return new ATVisualActionResultOk();
		}

		#region Properties Members

		public override string ActionID
		{
			get{return "DialParam.ActionIDRemoveEntry";}
		}

		public override string DisplayName
		{
			get{return CALBEREL.Atlas.Config.Base.ResX.Ids_ActionDialParamDelete;}
		}

		#endregion
	}
}
