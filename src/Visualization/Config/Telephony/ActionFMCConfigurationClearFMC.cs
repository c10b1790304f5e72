/*
 * Hidden container action that removes the FMC virtual line of each listed user. For this type,
 * the base ExecuteAction calls DeleteFmcLine with only the loaded user. The gateway from the
 * parameter is looked up only for log text and is not passed to the delete.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	[ATVisualActionLogging(LoggingEnabled = false)]

	[ATVisualActionTypeAttribute(ActionType=ATVisualActionTypes.CFGFMCConfigurationClearFMC, ActionAuthorizationLevel=ATVisualActionAuthorizationLevels.VeryHigh, IsContainerAction=true)]
	internal class ActionFMCConfigurationClearFMC : ActionFMCConfigurationBase
	{
		#region Constructors

		/// <summary>
		/// Standard Constructor
		/// </summary>
		internal ActionFMCConfigurationClearFMC()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Only identifies the action; the base class chooses the operation by the concrete type.
		/// </summary>
		public override string ActionID
		{
			get { return("FMCConfiguration.ActionIDClearFMC"); }
		}

		/// <summary>
		/// Gets the name of the action
		/// </summary>
		public override string DisplayName
		{
			get { return(string.Empty); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// A parameter of another type becomes null through the as-cast, and ExecuteAction then
		/// returns an error result from its outer catch.
		/// </summary>
		public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
		{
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
