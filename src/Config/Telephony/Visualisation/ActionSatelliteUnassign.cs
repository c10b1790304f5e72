/*
 * Unassigns a satellite object: Execute wraps the object ID in an ATGuid and passes it to the
 * shared satellite manager's StartUnassign, turning any exception into an error result that
 * carries its message. GetActionInfo marks the action Hidden, and GetParameter supplies no
 * parameter object.
 */
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Satellite;
using System;

namespace CALBEREL.Atlas.Config.Telephony.Visualisation
{
	[ATVisualActionLoggingAttribute(LoggingEnabled = true)]
	[ATVisualActionType(ActionType=ATVisualActionTypes.TypeNormalAsync, ActionAuthorizationLevel=ATVisualActionAuthorizationLevels.Default)]
	internal class ActionSatelliteUnassign: ATVisualAction
	{
		/// <summary>
		/// Fixed identifier, also passed to the ATVisualActionInfo built in GetActionInfo.
		/// </summary>
		public override String ActionID { get { return "Satellite.ActionIdUnassign"; } }

		/// <summary>
		/// Returns the Name of the Action
		/// </summary>
		/// <remarks>
		/// Gets the ResourceText from the Project Global ResX
		/// </remarks>
		public override string DisplayName
		{
			get { return ResX.Ids_ActionSatelliteUnassign; }
		}


		public override IATVisualActionResult Execute( string a_containerID, string a_objectID, IATVisualParamObject a_param )
		{
			try
			{
				ISatelliteManager satelliteManager = CALBEREL.Atlas.Config.Base.Satellite.SatelliteManager;
				satelliteManager.StartUnassign( new ATGuid( a_objectID ) );
				// Ok is returned as soon as StartUnassign returns without throwing.
				return new ATVisualActionResultOk();
			}
			catch ( ATSecurityException e )
			{
				// Security failures report GetExceptionMessage, while every other exception
				// reports its Message.
				return new ATVisualActionResultError( new ATVisualParamObjectError( e.GetExceptionMessage() ) );
			}
			catch ( Exception e )
			{
				return new ATVisualActionResultError( new ATVisualParamObjectError( e.Message ) );
			}
		}

		public override ATVisualActionInfo GetActionInfo( String a_objectID, String a_objectType, object a_objectInfo )
		{
			ATVisualActionInfo ai = new ATVisualActionInfo( ActionID, DisplayName );
			// Hidden is set to true on every call, whatever the object ID, type or info.
			ai.AddProperty( "Hidden", true );
			return ai;
		}

		public override IATVisualParamObject GetParameter( string a_containerID, string a_objectID )
		{
			return null;
		}
	}
}
