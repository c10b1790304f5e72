/*
 * Deletes several selected lines from the line container. Execute walks the multi-select parameter
 * and, for each selected object, has ActionManagerLine run the single-line delete action
 * "Line.ActionIDRemoveEntry" with that object's parent id and id. A failure is counted rather than
 * ending the loop, so one failing line does not stop the others from being deleted. If any line
 * failed, one error result giving the count is returned at the end.
 */
using System;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.ATVisualServices;
using CALBEREL.Atlas.Config.Base;


namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [ATVisualActionType(
        ActionType = ATVisualActionTypes.Delete,
        ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.UserAction,
        IsContainerAction = true)]
    [ATVisualActionLogging(LoggingEnabled=false)]    
    class ActionLineDeleteMultiple : ATVisualAction
    {

        internal ActionLineDeleteMultiple() {
        }

        public override string ActionID
        {
            get { return "LineContainer.ActionIdDeleteResources"; }
        }

        public override string DisplayName
        {
            get { return ResX.Ids_ActionLineContainerDeleteResources; }
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            // This is a direct cast, so a parameter of another type throws InvalidCastException
            // here, outside the try. A null parameter passes through as null.
            ATVisualParamObjectMultiSelect l_param = (ATVisualParamObjectMultiSelect) a_param;

            int l_errors = 0;

            // With a null parameter nothing is deleted, l_errors stays 0, and the action reports
            // Ok.
            if (l_param != null)
            {
                IATVisualActionResult l_result = null;
                foreach (ATVisualObjectInfo l_info in l_param.Objects.Values)
                {
                    try
                    {
                        // The delete goes through the action manager with a null parameter, which
                        // the single delete's Execute does not read. A null result would throw on
                        // the property access and be counted by the catch below.
                        l_result = ActionManagerLine.Instance.ExecuteAction(l_info.ParentID, l_info.ID, "Line.Object", "Line.ActionIDRemoveEntry", null);
                        // A cancelled or error result, or an exception, counts as a failure.
                        if (l_result.Result == EnActionResult.UserActionCanceled || l_result.Result == EnActionResult.Error)
                        {
                            l_errors++;
                        }
                    }
                    catch
                    {
                        // Any exception counts as one failed line, and the loop goes on with the
                        // next object.
                        l_errors++;
                    }
                }
            }

            if (l_errors > 0)
            {
                // For example, if 2 of 5 lines fail, the string "2" goes into the error text. The
                // 3 deletions that succeeded remain in place.
                ATVisualParamObjectError l_error = new ATVisualParamObjectError(ResX.Ids_ErrorDeleteContainerResources(l_errors.ToString()));
                return new ATVisualActionResultError(l_error);
            }

            return new ATVisualActionResultOk();
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
        {
            ATVisualActionInfo l_info = new ATVisualActionInfo(ActionID, DisplayName);
            l_info.AddProperty("ConfirmText", ResX.Ids_ConfirmDeleteLineResources);
            l_info.AddProperty("DisplayStyle", ATVisualServices.EnDisplayStyle.VisualPage);
            l_info.AddProperty("Action.Global.Resource", true);
            return l_info;      
        }

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            // No parameter is offered; Execute works only on the multi-select object its caller
            // passes in.
            return null;
        }
    }
}
