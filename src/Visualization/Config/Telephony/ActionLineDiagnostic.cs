/*
 * Shows and drives diagnostics for one PBX line. GetParameter reads the line's admin state through
 * an object watch and reads its addresses from the line manager, then packs both into a
 * CFGLineDiagnosticParam. Execute takes that parameter back and does one of two things. It either
 * refreshes the state text, or it starts or stops a reopen or test of the line through ATTAdmin
 * with a 60-second timeout. It then returns the updated parameter in an Ok result. ActionRunning
 * carries state between calls: as received, it chooses Start or Stop, and afterwards it is set
 * from the resulting action state.
 */
using System;
using System.Collections;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Config.Base;
using LogConfig = CALBEREL.Atlas.Config.LogConfig;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.ATVisualServices;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [ATVisualActionType(
        ActionType = ATVisualActionTypes.LongTerm,
        ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.UserAction)]
    
    class ActionLineDiagnostic : ATVisualAction
    {

        internal ActionLineDiagnostic() { }
        
        public override string ActionID
        {
            get { return "Line.ActionIDDiagnostic"; }
        }

        public override string DisplayName
        {
            get { return ResX.Ids_ActionLineDiagnostic; }
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            // A null or foreign parameter is rejected before any admin call is made.
            CFGLineDiagnosticParam l_param = a_param as CFGLineDiagnosticParam;
            if (l_param == null)
            {
                ATVisualParamObjectError l_tableError = new ATVisualParamObjectError(CALBEREL.Atlas.Config.Base.ResX.Ids_ErrActionWrongObjectType);
                return new ATVisualActionResultError(l_tableError);
            }

            try
            {
                // A refresh takes priority: when RefreshStatusInfo is set, the reopen and test
                // flags are ignored on this call.
                if (l_param.RefreshStatusInfo)
                {
                    ATTAdminObjectState l_state = GetLineState(new ATGuid(a_objectID));
                    if (l_state != null)
                    {
                        // The description arguments match those in GetParameter, so the refreshed
                        // text has the same form as the first display.
                        l_param.StatusDescription = l_state.GetStateDescription(3, "\n");
                    }
                }
                else if (l_param.ReopenLine || l_param.TestLine)
                {
                    ATTAdmin l_admin = new ATTAdmin(ATObjectFactory.Instance.ServerObjects);

                    // True sends Start and false sends Stop.
                    ATTAdminAction l_action = (l_param.ActionRunning) ? ATTAdminAction.Start : ATTAdminAction.Stop;
                    ATTAdminActionState l_state = ATTAdminActionState.Idle;
                    ATTAdminObjectState l_object = null;

                    // If both flags are set, only the reopen runs.
                    if (l_param.ReopenLine)
                    {
                        // l_object is an out value and may come back null; in that case the old
                        // StatusDescription is kept.
                        l_state = l_admin.ReopenPBXLine(new ATGuid(a_objectID), l_action, TimeSpan.FromSeconds(60), out l_object);
                    }
                    else if (l_param.TestLine)
                    {
                        l_state = l_admin.TestPBXLine(new ATGuid(a_objectID), l_action, TimeSpan.FromSeconds(60), out l_object);
                    }

                    if (l_object != null)
                    {
                        l_param.StatusDescription = l_object.GetStateDescription(3, "\n");
                    }

                    // ActionRunning becomes true only when the admin reports Started. For example,
                    // a Stop that returns Idle leaves it false, so the next run sends Start.
                    l_param.ActionRunning = (l_state == ATTAdminActionState.Started);
                }

                // send back answer
                return new ATVisualActionResultOk( l_param );
            }
            catch (CALBEREL.Atlas.Security.ATSecurityException l_e)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(l_e.GetExceptionMessage()));

            }
            catch (Exception l_e)
            {
                LogConfig.Generic.LOG_ERROR("ActionLineDiagnostic.Execute", l_e);
                return new ATVisualActionResultError(new ATVisualParamObjectError(l_e.Message));
            }
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
        {
            ATVisualActionInfo l_info = new ATVisualActionInfo(ActionID, DisplayName);
            l_info.AddProperty("DisplayStyle", ATVisualServices.EnDisplayStyle.VisualPage);
            return l_info;
        }

        /// <summary>
        /// A new ATTAdmin watch is cleared, created for this single line's state, and then updated,
        /// and only after that is the state read. Any exception gives null, which both callers
        /// treat as "no state known".
        /// </summary>
        private ATTAdminObjectState GetLineState(ATGuid a_guid)
        {
            try
            {            
                ATGuidCollection l_guids = new ATGuidCollection();
                l_guids.Add(a_guid);

                ATTAdmin l_admin = new ATTAdmin(ATObjectFactory.Instance.ServerObjects);            
                l_admin.ClearObjectWatch();
                l_admin.CreateObjectWatch(l_guids, ATTAdminObject.PBXLine, ATTAdminObjectWatch.State, ATTAdminObjectWatch.None);
                l_admin.UpdateWatchedObjects(l_guids);

                return l_admin.GetObjectState(a_guid);
            }
            catch { }
            return null;
        }

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            ATTAdminObjectState l_state = GetLineState(new ATGuid(a_objectID));

            // Empty defaults remain in place when the state, the manager or the line cannot be
            // found, so a parameter is still built.
            string l_strLineAdrTrk = string.Empty;
            string l_strLineAdrCmp = string.Empty;
            string l_strAdminState = string.Empty;
            string l_strAdminDescr = string.Empty;

            if (l_state != null)
            {
                l_strAdminState = l_state.Name;
                l_strAdminDescr = l_state.GetStateDescription(3, "\n");
            }

            IATTConfigManager l_cfgManager= ConfigVisTelephonyServices.GetTelephonyConfigManager();
            if( l_cfgManager != null)
            {
                IATTPBXLineManager l_lineManager = l_cfgManager.PBXLineManager;
                // The query is by primary key, and only the first hit is used. Its trunk address
                // and LineAddressDID become the second and third constructor arguments.
                ArrayList l_lisLineQuery = l_lineManager.Query(ATTPBXLineQueryParam.ByPrimaryKey, a_objectID);
                if(l_lisLineQuery.Count >  0)
                {
                    ATTPBXLineObjectSerial l_SerialLine = l_lisLineQuery[0] as ATTPBXLineObjectSerial;
                    l_strLineAdrTrk = l_SerialLine.LineAddressTrk;
                    l_strLineAdrCmp = l_SerialLine.LineAddressDID;
                }
            }

            CFGLineDiagnosticParam l_param = new CFGLineDiagnosticParam(l_strAdminState, l_strLineAdrTrk, l_strLineAdrCmp, l_strAdminDescr);

            // StatusDescription is shown with Label visual info.
            ATVisualParameterInfo l_linfoLineStatusDescr = new ATVisualParameterInfo("StatusDescription", ResX.Ids_LineDiagnosticStatusDescription, false);
            l_linfoLineStatusDescr.VisualInfo = ATVisualServices.EnVisualInfo.Label;
            l_param.SetParameterInfo(l_linfoLineStatusDescr);

            // CallNumberComplete is marked as a temporary parameter, the same way ActionLineUsage
            // marks it.
            ATVisualParameterInfo l_linfoLineCallNumber = new ATVisualParameterInfo("CallNumberComplete", ResX.Ids_LineDiagnosticLineCallNumber, false);
            l_linfoLineCallNumber.VisualInfo = ATVisualServices.EnVisualInfo.IsTemporaryParm;
            l_param.SetParameterInfo(l_linfoLineCallNumber);

            return l_param;
        }
    }
}
