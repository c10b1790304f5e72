/*
 * Shows and saves the properties of an existing call center group. GetParameter loads the stored
 * container by the object's Guid, fills a CFGCallCenterGroup from it and starts change tracking.
 * Execute writes it back only when that tracking reports a change, reusing the group's ContainerId
 * so AddOrUpdateContainer targets the existing group. It is marked as the group's default action
 * and, unlike the New and Delete actions, makes no role check.
 */
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.ScheduleCollection.Public;
using CALBEREL.Atlas.TeamDesk;
using CALBEREL.Atlas.Visualization;
using System;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [ATVisualActionType(ActionType = Visualization.ATVisualActionTypes.ObjectSerialProperties, ActionAuthorizationLevel = Visualization.ATVisualActionAuthorizationLevels.Public)]
    internal class ActionCallCenterGroupProperties : ActionCallCenterGroupBase
    {
        internal ActionCallCenterGroupProperties() { }

        public override string ActionID
        {
            get { return "CallCenter.Group.ActionIdProperties"; }
        }

        public override string DisplayName
        {
            get { return CALBEREL.Atlas.Config.Base.ResX.Ids_ActionCallCenterGroupProperties; }
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            CFGCallCenterGroup cfgCCGroup = a_param as CFGCallCenterGroup;
            try
            {
                // A missing or unchanged parameter skips the save entirely; the result is still Ok
                // and returns the parameter as received.
                if (cfgCCGroup != null && cfgCCGroup.HasChanged())
                {
                    ICCConfigurationManager configurationManager = CALBEREL.Atlas.Config.Base.CallCenter.CCConfigurationManager;
                    if (configurationManager != null)
                    {
                        // The container is rebuilt from the parameter under the existing ID rather
                        // than loaded from the manager before saving.
                        CCConfigurationContainer ccConfContainer = new CCConfigurationContainer(cfgCCGroup.ContainerId);
                        InitCallCenterGroupFromParam(cfgCCGroup, ccConfContainer);
                        // Exclusions go first, then the container, in the same order as when a
                        // group is created.
                        foreach (var exclusion in ccConfContainer.GetExclusions())
                        {
                            configurationManager.AddOrUpdateOperationExclusion(exclusion);
                        }

                        configurationManager.AddOrUpdateContainer(ccConfContainer);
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
            // DefaultAction marks this as the group's default action; no Hidden flag is ever added
            // here.
            vai.AddProperty("DefaultAction", true);
            vai.AddProperty("DisplayStyle", ATVisualServices.EnDisplayStyle.Result);

            return vai;
        }
        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            CFGCallCenterGroup cfgCCGroup = GetParameter();
            // The object ID must parse as a Guid; new Guid throws a FormatException otherwise.
            CCConfigurationContainer ccConfContainer = CALBEREL.Atlas.Config.Base.CallCenter.CCConfigurationManager.GetContainer(new Guid(a_objectID));
            InitParamFromCallCenterGroup(cfgCCGroup, ccConfContainer, false);
            // AddChangeListener runs only after InitParamFromCallCenterGroup has filled the
            // object, so the loaded values are in place before tracking starts. HasChanged in
            // Execute relies on this tracking.
            cfgCCGroup.AddChangeListener();
            return cfgCCGroup;
        }
    }
}
