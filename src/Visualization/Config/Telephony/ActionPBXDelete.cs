/*
 * Removes one PBX from the telephony configuration after a confirmation text shown in a popup,
 * selecting it by the object ID the client passes. It needs no input parameter, and the action
 * entry is hidden for the built-in FreeSwitch PBX.
 */
using System;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Security;


namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	[ATVisualActionTypeAttribute( ActionType = ATVisualActionTypes.Delete, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.ConfigView )]
	internal class ActionPBXDelete : ATVisualAction
	{
		internal ActionPBXDelete()
		{
		}

		#region IATVisualAction Members

		public override IATVisualParamObject GetParameter( string a_containerID, string a_objectID )
		{
			// Execute never reads a_param, so no parameter object is built.
			return null;
		}

		public override ATVisualActionInfo GetActionInfo( string a_objectID, string a_objectType, object a_objectInfo )
		{
			ATVisualActionInfo actionInfo = new ATVisualActionInfo( ActionID, DisplayName );
			actionInfo.AddProperty( "ConfirmText", ResX.Ids_ConfirmDeletePBX );
			actionInfo.AddProperty( "DisplayStyle", ATVisualServices.EnDisplayStyle.Popup );

			// This is an ordinal, case-sensitive string comparison, so the ID matches only if it
			// has exactly the text form that FreeSwitchGuid.ToString produces.
			if ( a_objectID.Equals( CALBEREL.Atlas.Config.Base.Telephony.FreeSwitchGuid.ToString() ) )
			{
				actionInfo.AddProperty( "Hidden", true );
			}

			return actionInfo;
		}

		public override IATVisualActionResult Execute( string a_containerID, string a_objectID, IATVisualParamObject a_param )
		{
			try
			{
				IATTConfigManager ttm = ConfigVisTelephonyServices.GetTelephonyConfigManager();
				IATTPBXManager pbxman = ttm.PBXManager;

				pbxman.Delete( new ATGuid( a_objectID ) );
			}
			catch ( ATSecurityException ex )
			{
				return new ATVisualActionResultError( new ATVisualParamObjectError( ex.GetExceptionMessage() ) );
			}
			catch ( Exception ex )
			{
				// Only non-security failures are written to the log before being returned as an
				// error result.
				LogConfig.Generic.LOG_ERROR( "ActionPBXDelete.Execute", ex );
				return new ATVisualActionResultError( new ATVisualParamObjectError( ex.Message ) );
			}

			return new ATVisualActionResultOk();
		}

		#endregion
		public override string ActionID
		{
			get { return "PBX.ActionIdRemoveEntry"; }
		}

		public override string DisplayName
		{
			get { return ResX.Ids_ActionPBXDelete; }
		}
	}
}
