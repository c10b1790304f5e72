/*
 * Hidden container action that creates an FMC virtual line on the chosen gateway for each user
 * row. The work, the per-row result text and the audit logging are all done by
 * ActionFMCConfigurationBase.ExecuteAction, which recognises this type and calls CreateFmcLine.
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

	[ATVisualActionTypeAttribute(ActionType=ATVisualActionTypes.CFGFMCConfigurationActivateFMC, ActionAuthorizationLevel=ATVisualActionAuthorizationLevels.VeryHigh, IsContainerAction=true)]
	internal class ActionFMCConfigurationActivateFMC : ActionFMCConfigurationBase
	{
		#region Constructors

		/// <summary>
		/// Standard Constructor
		/// </summary>
		internal ActionFMCConfigurationActivateFMC()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Only identifies the action; the base class chooses the operation by the concrete type,
		/// not by this ID.
		/// </summary>
		public override string ActionID
		{
			get { return("FMCConfiguration.ActionIDActivateFMC"); }
		}

		public override string DisplayName
		{
			get { return(string.Empty); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// A parameter of any other type becomes null through the as-cast; ExecuteAction then
		/// throws on param.FMCGatewayGuid, catches it and returns an error result.
		/// </summary>
		public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
		{
			return(ExecuteAction(a_param as CFGFMCConfigurationActionParam));
		}

		/// <summary>
		/// Adds a Hidden property set to true, and the display name is empty.
		/// </summary>
		public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
		{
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
