/*
 * Deletes one call center group. Execute parses the object ID as a Guid and asks the call center
 * configuration manager to remove that container. Any exception becomes an error result.
 * GetActionInfo gives the UI a confirmation text chosen by installation feature, and hides the
 * action from users who are neither superadmin nor TeamDesk editor.
 */
using CALBEREL.Atlas.TeamDesk;
using CALBEREL.Atlas.Visualization;
using System;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [ATVisualActionType(ActionType = ATVisualActionTypes.Delete, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Public)]

    internal class ActionCallCenterGroupDelete : ActionCallCenterGroupBase
    {
        internal ActionCallCenterGroupDelete() { }

        public override string ActionID
        {
            get { return "CallCenter.Group.ActionIdDelete"; }
        }

        public override string DisplayName
        {
            get { return CALBEREL.Atlas.Config.Base.ResX.Ids_ActionCallCenterGroupDelete; }
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            // A malformed a_objectID makes new Guid throw a FormatException, and the general catch
            // below turns it into an error result with that message.
            try
            {
                ICCConfigurationManager configurationManager = CALBEREL.Atlas.Config.Base.CallCenter.CCConfigurationManager;
                // When no configuration manager is available, nothing is removed and Execute still
                // returns an Ok result.
                if (configurationManager != null)
                    configurationManager.RemoveContainer(new Guid(a_objectID));
            }
            catch (CALBEREL.Atlas.Security.ATSecurityException ex)
            {
                // Security exceptions report their text through GetExceptionMessage, while all
                // other exceptions use their raw Message.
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
            // Installations with the Analytics feature get a different confirmation text from the
            // plain one.
            vai.AddProperty("ConfirmText", CALBEREL.Atlas.Config.ATInstallation.HasFeature(CALBEREL.Atlas.Config.ATInstallationFeatures.Analytics) ? CALBEREL.Atlas.Config.Base.ResX.Ids_ActionCallCenterGroupDeleteConfirmAnalytics : CALBEREL.Atlas.Config.Base.ResX.Ids_ActionCallCenterGroupDeleteConfirm);
            vai.AddProperty("DisplayStyle", ATVisualServices.EnDisplayStyle.Result);

            // The action stays visible only for superadmins or TeamDesk editors; everyone else
            // gets the Hidden flag.
            if (!CALBEREL.Atlas.Config.Base.Administrator.HasRoleSuperadmin && !CALBEREL.Atlas.Config.Base.Administrator.HasRoleTeamDeskEditor)
                vai.AddProperty("Hidden", true);

            return vai;
        }
        /// <summary>
        /// Returns null because the delete needs only the object ID, not an edited parameter.
        /// </summary>
        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            return null;
        }
    }
}
