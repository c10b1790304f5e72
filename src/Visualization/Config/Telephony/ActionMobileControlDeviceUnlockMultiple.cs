using System;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Telephony.Config.MXP;

using ResX = CALBEREL.Atlas.Config.Base.ResX;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	/// <summary>
	/// Not-visible-in-context-menus action, that can be trigered for multiselection only.
	/// </summary>
	/// <threadsafety instance="true"/>
	[ATVisualActionType(ActionType = ATVisualActionTypes.CFGMobileControlDeviceUnlockMultiple, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.VeryHigh, IsContainerAction = true)]
	internal class ActionMobileControlDeviceUnlockMultiple : ATVisualAction
	{
		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		internal ActionMobileControlDeviceUnlockMultiple()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the action ID.
		/// </summary>
		public override string ActionID
		{
			get
			{
				return("MobileControlDevice.ActionIdUnlockMultiple");
			}
		}

		/// <summary>
		/// Gets the action name.
		/// </summary>
		public override string DisplayName
		{
			get
			{
				return(ResX.Ids_ActionMobileControlDeviceUnlockMultiple);
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Executes the action.
		/// </summary>
		/// <returns></returns>
		public override IATVisualActionResult Execute(
			string							a_containerID,
			string							a_objectID,
			IATVisualParamObject			a_param)
		{
			// execute
			try
			{
				// Both a security failure and any other failure are returned as an error result
				// rather than thrown, so the caller always gets a result object.
				IATTConfigManager					configMgr			= ConfigVisTelephonyServices.GetTelephonyConfigManager();
				IATTMXPSettingsManager				mxpSettingsMgr		= configMgr.MXPSettingsManager;

				// The cast assumes a multi-select parameter; any other parameter type throws
				// InvalidCastException, which the generic catch turns into an error result.
				// Passing false clears the certificate lock for every selected device in one call.
				mxpSettingsMgr.SetCertLock(
					new ATGuidCollection(((ATVisualParamObjectMultiSelect) a_param).ObjectGuids),
					false);
			}
			catch (ATSecurityException exc)
			{
				// security error
				return(new ATVisualActionResultError(new ATVisualParamObjectError(exc.GetExceptionMessage())));
			}
			catch (Exception exc)
			{
				// other error
				return(new ATVisualActionResultError(new ATVisualParamObjectError(exc.Message)));
			}

			// return successful
			return(new ATVisualActionResultOk());
		}

		/// <summary>
		/// Gets the Action Info.
		/// </summary>
		/// <param name="a_objectID"></param>
		/// <param name="a_objectType"></param>
		/// <param name="a_objectInfo"></param>
		/// <returns></returns>
		/// <remarks>See <see cref="ATVisualAction.GetActionInfo"/> for a more detailed description of this method.</remarks>
		public override ATVisualActionInfo GetActionInfo(
			string							a_objectID,
			string							a_objectType,
			object							a_objectInfo)
		{
			ATVisualActionInfo actionInfo = new ATVisualActionInfo(ActionID, DisplayName);
			// The confirmation text is shown before execution because the unlock applies to the
			// whole selection at once.
			actionInfo.AddProperty("ConfirmText", ResX.Ids_ConfirmUnlockMobileControlDeviceMultiple);
			actionInfo.AddProperty("Action.Global.Resource", true);
			return(actionInfo);
		}

		/// <summary>
		/// Gets the action parameter of the object specified if needed.
		/// </summary>
		/// <param name="a_containerID"></param>
		/// <param name="a_objectID"></param>
		/// <returns></returns>
		public override IATVisualParamObject GetParameter(
			string							a_containerID,
			string							a_objectID)
		{
			// default: no parameter needed
			return(null);
		}

		#endregion
	}
}
