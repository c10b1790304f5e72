/*
 * Shared helpers for the PBX diagnostic action, each working on a fresh ATTAdmin built from the
 * server objects. To read a state they clear its object watches, watch only the given GUID at PBX
 * level, update the watched objects and then ask for that GUID's state. Execute either restarts
 * the PBX or only refreshes in this way, then writes the status text and running flag into the
 * parameter. GetParameter turns a possibly null state into the display object and adds the PBX
 * type from the configuration.
 */
using System;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;
using System.Collections;
using System.Security.Cryptography;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	internal abstract class ActionPBXDiagnosticBase : ATVisualAction
	{
		protected void Execute( CFGPBXDiagnosticParam parm, ATGuid guid )
		{
			if ( parm.RestartPBX )
			{
				// Action Restart
				ATTAdminAction action = ATTAdminAction.BeginAdminAction;
				// RestartPBX therefore always receives EndAdminAction, because the
				// BeginAdminAction value is overwritten before use.
				action = ATTAdminAction.EndAdminAction;
				ATTAdmin admin = new ATTAdmin( ATObjectFactory.Instance.ServerObjects );
				ATTAdminObjectState state = null;
				// TimeSpan(0, 0, 1, 0, 0) is days, hours, minutes, seconds and milliseconds, so
				// the call is given one minute; state comes back through the out parameter.
				ATTAdminActionState result = admin.RestartPBX( guid, action, new TimeSpan( 0, 0, 1, 0, 0 ), out state );
				parm.StatusDescription = state.GetStateDescription( 3, "\n" );
				// Only a result of Running sets ActionRunning to true.
				parm.ActionRunning = ( result == ATTAdminActionState.Running );
			}
			else
			{
				// no action, just update State for client
				ATGuidCollection guids = new ATGuidCollection();
				guids.Add( guid );
				ATTAdmin admin = new ATTAdmin( ATObjectFactory.Instance.ServerObjects );
				admin.ClearObjectWatch();
				admin.CreateObjectWatch( guids, ATTAdminObject.ObjectAll, ATTAdminObjectWatch.Pbx, ATTAdminObjectWatch.None );
				admin.UpdateWatchedObjects( guids );
				ATTAdminObjectState state = admin.GetObjectState( guid );
				parm.StatusDescription = state.GetStateDescription( 3, "\n" );
				parm.ActionRunning = ( state.State == (int)ATTAdminObjectState.ATTAdminObjectStatesState.AdminRunning );
			}
		}

		protected CFGPBXDiagnosticParam GetParameter( ATGuid guid, ATTAdminObjectState objectState )
		{
			string name = "";
			string stateInfo = "";
			// A null state, which GetPbxState returns on failure, leaves the name and the state
			// text empty.
			if ( objectState != null )
			{
				stateInfo = objectState.GetStateDescription( 3, "\n" );
				name = objectState.Name;
			}
			CFGPBXDiagnosticParam param = new CFGPBXDiagnosticParam( name, GetPBXType( guid ), stateInfo );
			ATVisualParameterInfo pbxParamInfoName = new ATVisualParameterInfo( "PbxName", ResX.Ids_PbxDiagnosticPbxName, false );
			pbxParamInfoName.VisualInfo = ATVisualServices.EnVisualInfo.Large;
			param.SetParameterInfo( pbxParamInfoName );
			ATVisualParameterInfo pbxParamInfoStateDesc = new ATVisualParameterInfo( "StatusDescription", ResX.Ids_PbxDiagnosticStatusDescription, false );
			pbxParamInfoStateDesc.VisualInfo = ATVisualServices.EnVisualInfo.XXLarge;
			param.SetParameterInfo( pbxParamInfoStateDesc );

			return param;
		}

		protected ATTAdminObjectState GetPbxState( ATGuid guid )
		{
			try
			{
				ATGuidCollection guids = new ATGuidCollection( new ATGuid[] { guid } );
				ATTAdmin admin = new ATTAdmin( ATObjectFactory.Instance.ServerObjects );
				admin.ClearObjectWatch();
				admin.CreateObjectWatch( guids, ATTAdminObject.ObjectAll, ATTAdminObjectWatch.Pbx, ATTAdminObjectWatch.None );
				admin.UpdateWatchedObjects( guids );
				return admin.GetObjectState( guid );
			}
			catch { }
			return null;
		}

		private ATTPBXType GetPBXType( ATGuid guid )
		{
			IATTConfigManager ttm = ConfigVisTelephonyServices.GetTelephonyConfigManager();
			IATTPBXManager pbxman = ttm.PBXManager;

			ArrayList result = pbxman.Query( ATTPBXQueryParam.ConfigPBXList, guid.ToString() );

			// Returns the type of the first entry found, and an empty result gives
			// ATTPBXType.None. Each element must be an ATTPBXObjectSerial, or the cast in the
			// foreach throws.
			foreach ( ATTPBXObjectSerial pbx in result )
			{
				return pbx.PBXType;
			}

			return ATTPBXType.None;
		}
	}
}
