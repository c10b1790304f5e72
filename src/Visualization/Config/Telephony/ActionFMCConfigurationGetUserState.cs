/*
 * Hidden container action that only checks each listed user against the gateway without changing
 * anything. The base ExecuteAction calls TryCreateFmcLine for this type, records Valid or
 * ValidActivateUser per row, and writes no audit log entries.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	[ATVisualActionLogging(LoggingEnabled = false)]

	[ATVisualActionTypeAttribute(ActionType=ATVisualActionTypes.CFGFMCUserState, ActionAuthorizationLevel=ATVisualActionAuthorizationLevels.VeryHigh, IsContainerAction=true)]
	internal class ActionFMCConfigurationGetUserState : ActionFMCConfigurationBase
	{
		#region Constructors

		/// <summary>
		/// Standard Constructor
		/// </summary>
		internal ActionFMCConfigurationGetUserState()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Only identifies the action; the base class chooses the operation by the concrete type.
		/// </summary>
		public override string ActionID
		{
			get { return("FMCConfiguration.ActionIDGetUserState"); }
		}

		public override string DisplayName
		{
			get { return(string.Empty); }
		}

		#endregion

		#region Methods

		public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
		{
			// A parameter of another type becomes null through the as-cast, and ExecuteAction then
			// returns an error result.
			return(ExecuteAction(a_param as CFGFMCConfigurationActionParam));
		}

		public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
		{
			// Adds a Hidden property set to true, and the display name is empty.
			ATVisualActionInfo actionInfo = new ATVisualActionInfo(this.ActionID, this.DisplayName);
			actionInfo.AddProperty("Hidden", true);
			return(actionInfo);
		}

		public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
		{
			return(null);
		}

		#endregion
	}
}
