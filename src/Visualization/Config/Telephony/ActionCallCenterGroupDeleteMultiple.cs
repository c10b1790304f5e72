/*
 * Deletes several call center groups in one request. It takes the selected GUIDs from a
 * multi-select parameter and runs the single-group delete action for each one through
 * ActionManagerCallCenterGroup. The per-group action does the actual removal, so this class only
 * loops, returns the first error result it meets and converts exceptions into error results.
 * GetActionInfo supplies a confirmation text worded for several items and applies the same
 * role-based hiding as the single delete.
 */
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Visualization;
using System;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// Logging is switched off for this wrapper action; each group is removed by a separate call to
    /// the single delete action.
    /// </summary>
    [ATVisualActionType(ActionType = ATVisualActionTypes.Delete, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Public)]
    [ATVisualActionLogging(LoggingEnabled = false)]

    internal class ActionCallCenterGroupDeleteMultiple : ActionCallCenterGroupBase
    {
        internal ActionCallCenterGroupDeleteMultiple() { }

        public override string ActionID
        {
            get { return "CallCenter.Group.Container.ActionIdDeleteMultiple"; }
        }

        public override string DisplayName
        {
            get { return CALBEREL.Atlas.Config.Base.ResX.Ids_ActionCallCenterGroupDelete; }
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            try
            {
                // The direct cast throws InvalidCastException for any other parameter type. A null
                // a_param fails when ObjectGuids is read. Both cases end in the general catch as
                // an error result.
                ATVisualParamObjectMultiSelect multiSelectPO = (ATVisualParamObjectMultiSelect)a_param;

                // An empty selection skips the loop entirely and the method returns Ok.
                foreach (string guid in multiSelectPO.ObjectGuids)
                {
                    // The string must match ActionCallCenterGroupDelete.ActionID. Any exception
                    // or error result stops the loop, leaving earlier groups already deleted.
                    IATVisualActionResult result = ActionManagerCallCenterGroup.Instance.ExecuteAction(null, guid, null, "CallCenter.Group.ActionIdDelete", null);
                    if (result.Result == ATVisualServices.EnActionResult.Error)
                        return result;
                }
            }
            catch (CALBEREL.Atlas.Security.ATSecurityException ex)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.GetExceptionMessage()));
            }
            catch (Exception ex)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
            }
            return new ATVisualActionResultOk();
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
        {
            ATVisualActionInfo vai = new ATVisualActionInfo(ActionID, DisplayName);
            vai.AddProperty("ConfirmText", CALBEREL.Atlas.Config.ATInstallation.HasFeature(CALBEREL.Atlas.Config.ATInstallationFeatures.Analytics) ? CALBEREL.Atlas.Config.Base.ResX.Ids_ActionCallCenterGroupDeleteConfirmMultipleAnalytics : CALBEREL.Atlas.Config.Base.ResX.Ids_ActionCallCenterGroupDeleteConfirmMultiple);
            vai.AddProperty("Action.Global.Resource", true);

            // Same role rule as the single delete: only superadmins or TeamDesk editors see the
            // action.
            if (!CALBEREL.Atlas.Config.Base.Administrator.HasRoleSuperadmin && !CALBEREL.Atlas.Config.Base.Administrator.HasRoleTeamDeskEditor)
                vai.AddProperty("Hidden", true);

            return vai;
        }
        /// <summary>
        /// Returns null; the GUID list reaches Execute through a_param instead.
        /// </summary>
        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            return null;
        }
    }
}
