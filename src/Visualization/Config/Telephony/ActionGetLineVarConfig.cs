/*
 * Lists the line-level var config entries of the PBX that a line parameter points to. Execute
 * accepts only a CFGLineParam, looks up the PBX by the line's PbxGuid and returns a dictionary of
 * entries wrapped in a CFGResourceListResultParm. Other parameter types get a wrong-type error,
 * and exceptions become error results.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.Config;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Security;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [ATVisualActionTypeAttribute(ActionType = ATVisualActionTypes.VarConfigQuery, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Regular)]
    internal class ActionGetLineVarConfig : ATVisualAction
    {
        internal ActionGetLineVarConfig() { }

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            return null;
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
        {
            return new ATVisualActionInfo(ActionID, DisplayName);
            }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            try
            {
                // The as cast gives null for a null or differently typed parameter, which the next
                // check turns into a resource-text error instead of an exception.
                CFGLineParam parm = a_param as CFGLineParam;
                if (parm == null)
                {
                    return new ATVisualActionResultError(new ATVisualParamObjectError(CALBEREL.Atlas.Config.Base.ResX.Ids_ErrActionWrongObjectType));
                }

                CFGResourceListResultParm retParam = new CFGResourceListResultParm(CreateLineSettingList(parm.PbxGuid));

                return new ATVisualActionResultOk(retParam);
            }
            catch(ATSecurityException ex)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.GetExceptionMessage()));
            }
            catch (Exception ex)
            {
                // The exception is not logged here; only its message is returned.
                ATVisualParamObjectError  errorRes = new ATVisualParamObjectError(ex.Message);
                return new ATVisualActionResultError(errorRes);

            }

        }

        #region Privates
        private Dictionary<string, string> CreateLineSettingList(ATGuid a_pbxGuid)
        {
            IATTConfigManager telephonyConfigManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
            IATTPBXManager ptbxManager = telephonyConfigManager.PBXManager;

            // If no PBX matches the GUID, an empty dictionary is returned, which Execute still
            // reports as success.
            System.Collections.ArrayList pbxObjs = ptbxManager.Query(ATTPBXQueryParam.QueryByGuid, a_pbxGuid.ToString());

            ATTPBXObjectSerial pbx = null;
            if (pbxObjs.Count > 0)
                pbx = (ATTPBXObjectSerial)pbxObjs[0];
            else
                return new Dictionary<string, string>();

            Dictionary<string, string> retList = new Dictionary<string, string>();
            // Keys are the GUID strings of the PBX's line var config entries and values are their
            // names, e.g. one entry yields two keys, its GUID and "Enabled"; Dictionary.Add throws
            // on a repeated key, which Execute turns into an error result.
            foreach (ATTVarConfigObjectSerial varSer in pbx.PBXLineVarConfig)
                retList.Add(varSer.Guid.ToString(), varSer.Name);
            // The "Enabled" entry holds the negation of pbx.Enabled as text, e.g. Enabled true
            // gives "False".
            retList.Add("Enabled", (!pbx.Enabled).ToString());


            return retList;

        }
        #endregion
        #region Properties Members

        public override string ActionID
        {
            get { return "Generic.ActionIdGetLineVarConfig"; }
        }

        public override string DisplayName
        {
            get { return CALBEREL.Atlas.Config.Base.ResX.Ids_ActionGetLineVarConfig; }
        }
        #endregion
    }
}
