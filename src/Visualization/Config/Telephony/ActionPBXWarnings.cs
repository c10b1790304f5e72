/*
 * Hidden status action, with action logging turned off, that reports whether any internal PBX
 * needs attention. GetParameter queries the internal PBX list, watches all of them at extension
 * level and refreshes them. It then sets one of three flags (FreeSwitch, mobile or fixnet) for
 * each PBX whose state qualifies. Execute only wraps that result in an Ok result, so both entry
 * points give the same answer.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Security;


namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	[ATVisualActionTypeAttribute(ActionType = ATVisualActionTypes.Status, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.ConfigView)]
	[ATVisualActionLoggingAttribute(LoggingEnabled = false)]
	internal class ActionPBXWarnings : ATVisualAction
	{
		internal ActionPBXWarnings()
		{
		}

		public override string ActionID
		{
			get { return "PBX.ActionIdWarnings"; }
		}

		public override string DisplayName
		{
			// No display name is needed because GetActionInfo marks the action hidden.
			get { return String.Empty; }
		}

		public override IATVisualActionResult Execute( string a_containerID, string a_objectID, IATVisualParamObject a_param )
		{
			try
			{
				return new ATVisualActionResultOk( GetParameter( a_containerID, a_objectID ) );
			}
			catch ( ATSecurityException ex )
			{
				return new ATVisualActionResultError( new ATVisualParamObjectError( ex.GetExceptionMessage() ) );
			}
			catch ( Exception ex )
			{
				return new ATVisualActionResultError( new ATVisualParamObjectError( ex.Message ) );
			}
		}

		public override ATVisualActionInfo GetActionInfo( string a_objectID, string a_objectType, object a_objectInfo )
		{
			ATVisualActionInfo actionInfo = new ATVisualActionInfo( ActionID, DisplayName );
			actionInfo.AddProperty( "Hidden", true );
			return actionInfo;
		}

		public override IATVisualParamObject GetParameter( string a_containerID, string a_objectID )
		{
			// Create parameter object.
			CFGPBXWarningsParam param = new CFGPBXWarningsParam();

			// Get manager
			ATGuidCollection guids = new ATGuidCollection();

			IATTPBXManager pbxman = ConfigVisTelephonyServices.GetTelephonyConfigManager().PBXManager;
			// The same list is walked twice: first to collect the GUIDs to watch, then to set the
			// flags.
			ArrayList pbxList = pbxman.Query( ATTPBXQueryParam.ConfigInternalPBX, string.Empty );
			foreach ( ATTPBXObjectSerial pbx in pbxList )
			{
				guids.Add( pbx.Guid );
			}

			bool mobileControlConfigurationEnabled = ATConfigFile.MobileControlConfigurationEnabled;

			// Get more information about object states
			ATTAdmin admin = new ATTAdmin( ATObjectFactory.Instance.ServerObjects );
			admin.ClearObjectWatch();
			admin.CreateObjectWatch( guids, ATTAdminObject.ObjectAll, ATTAdminObjectWatch.Extension, ATTAdminObjectWatch.None );
			admin.UpdateWatchedObjects( guids );   // Important !!! To get the PBX States we need extensions updated

			// Set flags
			foreach ( ATTPBXObjectSerial pbx in pbxList )
			{
				ATTAdminObjectState state = admin.GetObjectState( pbx.Guid );

				// FreeSwitch types also warn on LostExtensionState, not only on Offline. An SSM
				// counts as mobile only while mobile control configuration is enabled; with it
				// disabled, the SSM falls into the last branch, so an offline SSM then sets
				// FixnetWarningsExist.
				if ( pbx.PBXType == ATTPBXType.ConfigFreeSwitch || pbx.PBXType == ATTPBXType.MACSFreeSwitchPrimaryBackup )
				{
					// FreeSwitch Warnings
					if ( state.PBXState == ATTPBXState.Offline || state.PBXState == ATTPBXState.LostExtensionState )
					{
						// Free Switch is Offline or Lost Extension State
						param.FreeSwitchWarningsExist = true;
					}
				}
				else if ( pbx.PBXType == ATTPBXType.ConfigSSM && mobileControlConfigurationEnabled )
				{
					// SSM Warnings
					if ( state.PBXState == ATTPBXState.Offline )
					{
						param.MobileWarningsExist = true;
					}
				}
				else
				{
					if ( state.PBXState == ATTPBXState.Offline )
					{
						// Flags are only ever set to true, so one matching PBX is enough; with an
						// empty list every flag keeps the value the new CFGPBXWarningsParam was
						// created with.
						param.FixnetWarningsExist = true;
					}
				}
			}

			return param;
		}
	}
}
