/*
 * Deletes one PBX line picked in the visual configuration UI. Execute gets the telephony config
 * manager, asks its line manager to delete the line whose id is the object id, and turns every
 * failure into an error result instead of throwing. GetActionInfo supplies the confirm text and
 * the page display style. The action takes no parameter object.
 */
using System;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;

using CALBEREL.Atlas.Visualization.ATVisualServices;
using LogConfig = CALBEREL.Atlas.Config.LogConfig;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [ATVisualActionType(
        ActionType=ATVisualActionTypes.Delete,
        ActionAuthorizationLevel=ATVisualActionAuthorizationLevels.UserAction)]
    
    class ActionLineDelete : ATVisualAction
    {
        internal ActionLineDelete() {
        }

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            // Execute ignores a_param, so a request for a parameter object gets
            // NotSupportedException rather than an empty object.
            throw new NotSupportedException();
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
        {
            ATVisualActionInfo l_info = new ATVisualActionInfo(ActionID, DisplayName);
            l_info.AddProperty("ConfirmText", ResX.Ids_ConfirmDeleteLine);
            l_info.AddProperty("DisplayStyle", ATVisualServices.EnDisplayStyle.VisualPage);
            return l_info;      
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            IATTConfigManager l_cfgTelephony = ConfigVisTelephonyServices.GetTelephonyConfigManager();
            // A missing manager is reported as an error result before any delete is tried.
            if (l_cfgTelephony == null)
            {
                ATVisualParamObjectError l_error = new ATVisualParamObjectError("Der Telefonie Konfiguations Mangaer konnte nicht gefunden werden, prüfen sie ob das AtlasTelefonieModul gestartet ist!");
                return new ATVisualActionResultError(l_error);
            }

            try
            {
                IATTPBXLineManager l_cfgPBXLine = l_cfgTelephony.PBXLineManager;
                // The id is converted inside the try, so an exception from building the ATGuid or
                // from Delete becomes an error result.
                l_cfgPBXLine.Delete(new ATGuid(a_objectID));
            }
            catch (CALBEREL.Atlas.Security.ATSecurityException l_e)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(l_e.GetExceptionMessage()));

            }
            catch (Exception l_e)
            {
                LogConfig.Generic.LOG_ERROR("ActionLineDelete.Execute", l_e);
                return new ATVisualActionResultError(new ATVisualParamObjectError(l_e.Message));
            }
            return new ATVisualActionResultOk();
        }

        public override string ActionID
        {
            // ActionLineDeleteMultiple passes this exact id to ActionManagerLine for each selected
            // line, so renaming it breaks bulk deletion.
            get { return "Line.ActionIDRemoveEntry"; }
        }

        public override string DisplayName
        {
            get { return ResX.Ids_ActionLineDelete; }
        }

    }
}
