/*
 * Lets the configuration view show and change the PBX log settings of the telephony general
 * settings manager: the auto-delete age in days and the log folder. GetParameter reads the current
 * values, including the default folder, into a CFGCTILogsGeneralSettings, labels the two editable
 * fields and calls AddChangeListener before handing the object out. Execute receives the edited
 * object and writes both values back to the same manager. Failures come back as error results and
 * are not thrown to the caller.
 */
using System;
using System.Security.Cryptography;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Security;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	[ATVisualActionTypeAttribute(ActionType = ATVisualActionTypes.Collabel, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.ConfigView, IsContainerAction = true )]
	internal class ActionCTILogsGeneralSettings : ATVisualAction
	{
		internal ActionCTILogsGeneralSettings()
		{
		}

		public override string ActionID
		{
			get { return "CTILog.Container.ActionGeneralSettings"; }
		}

		public override string DisplayName
		{
			get { return ResX.Ids_ActionCTILogsGeneralSettings; }
		}

		public override IATVisualActionResult Execute( string a_containerID, string a_objectID, IATVisualParamObject a_param )
		{
			try
			{
				CFGCTILogsGeneralSettings parameter = a_param as CFGCTILogsGeneralSettings;
				// Any other parameter type, or null, skips both writes and still reaches the Ok
				// result below.
				if ( parameter != null )
				{
					// get telephony general settings manager
					IATTGeneralSettingsManager manager = ConfigVisTelephonyServices.GetTelephonyConfigManager().GeneralSettingsManager;

					// set PBXLogAutoDeleteAfterDays
					manager.PBXLogAutoDeleteAfterDays = parameter.PBXLogAutoDeleteAfterDays;

					// set PBXLogFolder
					manager.PBXLogFolder = parameter.PBXLogFolder;
				}
			}
			catch ( ATSecurityException ex )
			{
				// Security failures take their text from GetExceptionMessage and every other
				// exception from Message; neither branch writes a log entry, unlike the delete and
				// diagnostic actions.
				return new ATVisualActionResultError( new ATVisualParamObjectError( ex.GetExceptionMessage() ) );
			}
			catch ( Exception ex )
			{
				return new ATVisualActionResultError( new ATVisualParamObjectError( ex.Message ) );
			}

			return new ATVisualActionResultOk();
		}

		public override ATVisualActionInfo GetActionInfo( string a_objectID, string a_objectType, object a_objectInfo )
		{
			ATVisualActionInfo actionInfo = new ATVisualActionInfo( ActionID, DisplayName );
			actionInfo.AddProperty( "DisplayStyle", ATVisualServices.EnDisplayStyle.Popup );

			return actionInfo;
		}

		public override IATVisualParamObject GetParameter( string a_containerID, string a_objectID )
		{
			// get telephony general settings manager
			IATTGeneralSettingsManager manager = ConfigVisTelephonyServices.GetTelephonyConfigManager().GeneralSettingsManager;

			// get PBX Log Settings
			CFGCTILogsGeneralSettings parameter = new CFGCTILogsGeneralSettings(
				manager.DefaultPBXLogFolder, manager.PBXLogFolder, manager.PBXLogAutoDeleteAfterDays );

			// The day count is registered with true as the third argument and the folder with
			// false; the default folder passed to the constructor gets no parameter info of its
			// own.
			parameter.SetParameterInfo( new ATVisualParameterInfo( "PBXLogAutoDeleteAfterDays", ResX.Ids_ActionCTILogsGeneralSettings_PBXLogAutoDeleteAfterDays, true, String.Empty ) );
			parameter.SetParameterInfo( new ATVisualParameterInfo( "PBXLogFolder", ResX.Ids_ActionCTILogsGeneralSettings_PBXLogFolder, false, String.Empty ) );

			parameter.AddChangeListener();
			return parameter;
		}
	}
}
