/*
 * Popup action that shows the current state of one PBX and, when the client asks for it, restarts
 * it. GetParameter reads the state through the base class and builds the display object. Execute
 * runs the base's restart-or-refresh step on the object it receives and sends that same object
 * back, now holding fresh status text and the running flag.
 */
using System;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	[ATVisualActionTypeAttribute( ActionType = ATVisualActionTypes.Send, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.ConfigView )]
	internal class ActionPBXDiagnostic : ActionPBXDiagnosticBase
	{
		internal ActionPBXDiagnostic()
		{
		}

		public override string ActionID
		{
			get { return "PBX.ActionIdDiagnostic"; }
		}

		public override string DisplayName
		{
			get { return ResX.Ids_ActionPBXDiagnostic; }
		}

		public override IATVisualActionResult Execute( string a_containerID, string a_objectID, IATVisualParamObject a_param )
		{
			CFGPBXDiagnosticParam param = a_param as CFGPBXDiagnosticParam;
			// The type check happens before the try, so a wrong or null parameter gets a resource
			// error text and is not logged.
			if ( param == null )
			{
				return new ATVisualActionResultError( new ATVisualParamObjectError( ResX.Ids_ErrActionWrongObjectType ) );
			}

			try
			{
				// This resolves to the protected base overload, which fills StatusDescription and
				// ActionRunning of param in place.
				Execute( param, new ATGuid( a_objectID ) );

				return new ATVisualActionResultOk( param );
			}
			catch ( ATSecurityException ex )
			{
				return new ATVisualActionResultError( new ATVisualParamObjectError( ex.GetExceptionMessage() ) );
			}
			catch ( Exception ex )
			{
				LogConfig.Generic.LOG_ERROR( "ActionPBXDiagnostics.Execute", ex );
				return new ATVisualActionResultError( new ATVisualParamObjectError( ex.Message ) );
			}
		}

		public override IATVisualParamObject GetParameter( string a_containerID, string a_objectID )
		{
			ATGuid guid = new ATGuid( a_objectID );
			// GetPbxState yields null on any failure, and the base GetParameter then shows an
			// empty name and an empty state text.
			ATTAdminObjectState objectState = GetPbxState( guid );

			return GetParameter( guid, objectState );
		}

		public override ATVisualActionInfo GetActionInfo( string a_objectID, string a_objectType, object a_objectInfo )
		{
			ATVisualActionInfo actionInfo = new ATVisualActionInfo( ActionID, DisplayName );
			actionInfo.AddProperty( "DisplayStyle", ATVisualServices.EnDisplayStyle.Popup );

			return actionInfo;
		}
	}
}
