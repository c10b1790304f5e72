/*
 * Creates a new call center group. GetParameter builds a blank CFGCallCenterGroup for the UI from
 * an unsaved container with an empty Guid. Execute takes the filled-in parameter, copies it into a
 * container with a fresh Guid, and stores the container's exclusions and then the container
 * through the call center configuration manager. It then writes the new ID back into the parameter
 * it returns. InitParamFromCallCenterGroup and InitCallCenterGroupFromParam do the copying in each
 * direction.
 */
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.ScheduleCollection.Public;
using CALBEREL.Atlas.TeamDesk;
using CALBEREL.Atlas.Visualization;
using System;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [ATVisualActionType(ActionType = Visualization.ATVisualActionTypes.New, ActionAuthorizationLevel = Visualization.ATVisualActionAuthorizationLevels.Public, IsContainerAction = true)]
    internal class ActionCallCenterGroupNew : ActionCallCenterGroupBase
    {
        internal ActionCallCenterGroupNew() { }

        public override string ActionID
        {
            get { return "CallCenter.Group.Container.ActionIdNew"; }
        }

        public override string DisplayName
        {
            get { return CALBEREL.Atlas.Config.Base.ResX.Ids_ActionCallCenterGroupNew; }
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            // The as cast yields null for a missing or foreign parameter; in that case nothing is
            // stored and the Ok result carries null.
            CFGCallCenterGroup cfgCCGroup = a_param as CFGCallCenterGroup;
            try
            {
                if (cfgCCGroup != null)
                {
                    ICCConfigurationManager configurationManager = CALBEREL.Atlas.Config.Base.CallCenter.CCConfigurationManager;
                    if (configurationManager != null)
                    {
                        // Guid.NewGuid gives the new group its identity here, before anything is
                        // sent to the configuration manager.
                        CCConfigurationContainer ccConfContainer = new CCConfigurationContainer(Guid.NewGuid());
                        InitCallCenterGroupFromParam(cfgCCGroup, ccConfContainer);
                        // Exclusions are written first, each through
                        // AddOrUpdateOperationExclusion, and the container last. An exception in
                        // between returns an error result, with the earlier writes already done.
                        foreach (var exclusion in ccConfContainer.GetExclusions())
                        {
                            configurationManager.AddOrUpdateOperationExclusion(exclusion);
                        }

                        configurationManager.AddOrUpdateContainer(ccConfContainer);
                        // Writing the new ID back lets the caller identify the created group from
                        // the parameter in the Ok result.
                        cfgCCGroup.ContainerId = ccConfContainer.ID;
                    }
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
            return new ATVisualActionResultOk(cfgCCGroup);
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
        {
            ATVisualActionInfo vai = new ATVisualActionInfo(ActionID, DisplayName);
            vai.AddProperty("DisplayStyle", ATVisualServices.EnDisplayStyle.Result);

            if (!CALBEREL.Atlas.Config.Base.Administrator.HasRoleSuperadmin && !CALBEREL.Atlas.Config.Base.Administrator.HasRoleTeamDeskEditor)
                vai.AddProperty("Hidden", true);

            return vai;
        }
        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            CFGCallCenterGroup cfgCCGroup = GetParameter();
            // This container carries Guid.Empty and is never stored. Passing true as the third
            // argument marks the new-object case, while the Properties action passes false for a
            // stored group.
            CCConfigurationContainer ccConfContainer = new CCConfigurationContainer(Guid.Empty);
            InitParamFromCallCenterGroup(cfgCCGroup, ccConfContainer, true);
            return cfgCCGroup;
        }
    }
}
