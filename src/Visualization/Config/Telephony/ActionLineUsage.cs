/*
 * Lists the users currently on a PBX line. GetParameter reads the line's addresses from the line
 * manager and the usage records from an ATTAdmin usage watch. It turns the records into a
 * "UsersOfLine" table inside a DataSet carried by a CFGLineUsageParam. Execute acts as a refresh:
 * it queries usage again and replaces only that table in the parameter passed in. Both paths share
 * GetUsersForLine and CreateUsersOfLineDataSet, so the table layout is defined in one place.
 */
using System;
using System.Data;
using System.Collections;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.ATVisualServices;
using LogConfig = CALBEREL.Atlas.Config.LogConfig;
using CALBEREL.Atlas.Config.Base;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{

    [ATVisualActionType(
        ActionType=ATVisualActionTypes.Refresh,
        ActionAuthorizationLevel=ATVisualActionAuthorizationLevels.UserAction)]
    [ATVisualActionLogging(LoggingEnabled=false)]    
    class ActionLineUsage : ATVisualAction
    {

        internal ActionLineUsage() {        
        }

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            // These empty values are kept when the manager is null or no line matches the id.
            string l_strLineAdrDID = "";
            string l_strLineAdrTrk = "";
            string l_strLineAdrCmp = "";

            IATTConfigManager l_cfgManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
            if (l_cfgManager != null)
            {
                IATTPBXLineManager l_lineManager = l_cfgManager.PBXLineManager;
                ArrayList l_lisLineQuery = l_lineManager.Query(ATTPBXLineQueryParam.ByPrimaryKey, a_objectID);
                if(l_lisLineQuery.Count >  0)
                {
                    ATTPBXLineObjectSerial l_SerialLine = l_lisLineQuery[0] as ATTPBXLineObjectSerial;
                    // LineAddress, LineAddressTrk and LineAddressDID fill the three address
                    // arguments in that order.
                    l_strLineAdrDID = l_SerialLine.LineAddress;
                    l_strLineAdrTrk = l_SerialLine.LineAddressTrk;
                    l_strLineAdrCmp = l_SerialLine.LineAddressDID;
                }
            }

            CFGLineUsageParam l_param = new CFGLineUsageParam(
                l_strLineAdrDID,
                l_strLineAdrTrk,
                l_strLineAdrCmp,
                CreateUsersOfLineDataSet(GetUsersForLine(new ATGuid(a_objectID))));

            // The same parameter info is set as in ActionLineDiagnostic, so CallNumberComplete is
            // treated as a temporary parameter here too.
            ATVisualParameterInfo l_linfoLineName = new ATVisualParameterInfo("CallNumberComplete", ResX.Ids_LineDiagnosticLineCallNumber, false);
            l_linfoLineName.VisualInfo = ATVisualServices.EnVisualInfo.IsTemporaryParm;
            l_param.SetParameterInfo(l_linfoLineName);

            return l_param;
        }


        /// <summary>
        /// The first four columns have fixed names, but the last two take their names from resource
        /// strings. Any code that reads the rows must use those same resource strings.
        /// </summary>
        private DataSet CreateUsersOfLineDataSet(ArrayList a_list)
        {
            DataSet l_dsUser = new DataSet();

            DataTable l_tbl = new DataTable("UsersOfLine");
            l_tbl.Columns.Add(new DataColumn("Selected", System.Type.GetType("System.Boolean")));
            l_tbl.Columns.Add(new DataColumn("ObjectID", System.Type.GetType("System.String")));
            l_tbl.Columns.Add(new DataColumn("ParentID", System.Type.GetType("System.String")));
            l_tbl.Columns.Add(new DataColumn("ObjectType", System.Type.GetType("System.String")));
            l_tbl.Columns.Add(new DataColumn(ResX.Ids_LineAssinmentColUser, System.Type.GetType("System.String")));
            l_tbl.Columns.Add(new DataColumn(ResX.Ids_LineAssinmentColInformation, System.Type.GetType("System.String")));
            l_dsUser.Tables.Add(l_tbl);

            // Each element is cast to ATTAdminPBXLineUsage. An empty list gives a table that has
            // its columns but no rows.
            foreach (ATTAdminPBXLineUsage item in a_list)
            {
                DataRow l_row = l_dsUser.Tables[0].NewRow();
                l_row["Selected"] = false;
                // ObjectID holds the user's guid, ParentID is the empty guid, and every row is
                // typed "Line.Object" with Selected starting false.
                l_row["ObjectID"] = item.UserGuid.ToString();
                l_row["ParentID"] = ATGuid.EmptyGuid().ToString();
                l_row["ObjectType"] = "Line.Object";
                l_row[ResX.Ids_LineAssinmentColUser] = item.UserName;
                l_row[ResX.Ids_LineAssinmentColInformation] = item.VirtualLineDetails;
                l_dsUser.Tables[0].Rows.Add(l_row);
            }
            return l_dsUser;
        }


        /// <summary>
        /// The watch is cleared and then created for Usage on this one line, and the returned usage
        /// is copied into a new ArrayList. Any exception gives an empty list, so admin failures
        /// show up as an empty table and never reach the catch blocks in Execute.
        /// </summary>
        private ArrayList GetUsersForLine(ATGuid a_guid)
        {
            try
            {
                ATTAdmin l_admin = new ATTAdmin(ATObjectFactory.Instance.ServerObjects);
                ATGuidCollection l_guids = new ATGuidCollection();
                l_guids.Add(a_guid);
                l_admin.ClearObjectWatch();
                l_admin.CreateObjectWatch(l_guids, ATTAdminObject.PBXLine, ATTAdminObjectWatch.Usage, ATTAdminObjectWatch.None);
                return new ArrayList(l_admin.GetPBXLineUsage(a_guid));
            }
            catch { }
            return new ArrayList();
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
        {
            ATVisualActionInfo l_info = new ATVisualActionInfo(ActionID, DisplayName);
            l_info.AddProperty ("DisplayStyle", ATVisualServices.EnDisplayStyle.VisualPage);
            return l_info;            
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            // A null or foreign parameter is rejected before usage is queried.
            CFGLineUsageParam l_param = a_param as CFGLineUsageParam;
            if (l_param == null)
            {
                ATVisualParamObjectError l_tableError = new ATVisualParamObjectError(CALBEREL.Atlas.Config.Base.ResX.Ids_ErrActionWrongObjectType);
                return new ATVisualActionResultError(l_tableError);
            }

            try
            {
                // Only the user table is replaced; the address fields keep the values they arrived
                // with.
                l_param.UserOfLine = CreateUsersOfLineDataSet(GetUsersForLine(new ATGuid(a_objectID)));

                // send back answer
                return new ATVisualActionResultOk(l_param);
            }
            catch (CALBEREL.Atlas.Security.ATSecurityException l_e)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(l_e.GetExceptionMessage()));

            }
            catch (Exception l_e)
            {
                // Errors are logged under the name ActionLineAssignment.Execute, not under this
                // class's name.
                LogConfig.Generic.LOG_ERROR("ActionLineAssignment.Execute", l_e);
                return new ATVisualActionResultError(new ATVisualParamObjectError(l_e.Message));
            }
        }

        public override string ActionID
        {
            get { return "Line.ActionIDUsage"; }
        }

        public override string DisplayName
        {
            get { return ResX.Ids_ActionLineAssignment; }
        }
    }
}
