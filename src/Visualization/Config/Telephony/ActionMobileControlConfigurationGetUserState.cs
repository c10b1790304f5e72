/*
 * Hidden container command that returns the mobile control user state. Execute passes the
 * parameter, cast to CFGMobileControlConfigurationActionParam, to ExecuteAction of the base class.
 * GetParameter provides no parameter object, and the action info marks the action as hidden with
 * an empty display name.
 */
using System;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.ATVisualServices;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// A container CallCommand action at Editor authorization level.
    /// </summary>
    [ATVisualActionLogging(LoggingEnabled=false)]// Disable Logging as we do not want we want log every polling action by CMIP
    [ATVisualActionType(
            ActionType = ATVisualActionTypes.CallCommand,
            ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Editor,
            IsContainerAction = true)]
    /// <summary>
    /// Mobile Active Record action for GetUserState
    /// </summary>
    internal class ActionMobileControlConfigurationGetUserState : ActionMobileControlConfigurationBase
    {
        /// <summary>
        /// Created by ActionManagerMobileControlConfiguration when it collects its actions.
        /// </summary>
        internal ActionMobileControlConfigurationGetUserState()
        {
        }

        public override string ActionID
        {
            get { return "MobileControlConfiguration.ActionIDGetUserState"; }
        }

        public override string DisplayName
        {
            // Empty, since GetActionInfo marks the action hidden.
            get { return String.Empty; }
        }

        public override IATVisualActionResult Execute(
            string a_containerID,
            string a_objectID,
            IATVisualParamObject a_param)
        {
            // A parameter of any other type, or null, reaches ExecuteAction as null because of the
            // as cast.
            return this.ExecuteAction(a_param as CFGMobileControlConfigurationActionParam);
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
        {
            ATVisualActionInfo visualActionInfo = new ATVisualActionInfo(ActionID, DisplayName);
            // Hidden is the only property set here.
            visualActionInfo.AddProperty("Hidden", true);
            return visualActionInfo;
        }

        public override IATVisualParamObject GetParameter(
            string a_containerID,
            string a_objectID)
        {
            // No parameter object exists for this action; callers always receive null.
            return null;
        }
    }
}
