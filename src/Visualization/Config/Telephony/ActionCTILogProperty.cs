/*
 * Edits the logging mode of a single PBX identified by its GUID. GetParameter looks the PBX up
 * through the telephony config manager and pairs its current log mode with the manager's list of
 * available modes, kept in the manager's own order. It returns a change-tracked parameter object.
 * Execute takes that object back, looks the same PBX up again and writes only the chosen mode,
 * clearing the stored log path. Both methods raise an error when no PBX matches the GUID, and
 * Execute turns every exception into an error result instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization.Config;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Config.Base;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [ATVisualActionType(ActionType = ATVisualActionTypes.Edit, ActionAuthorizationLevel = default(ATVisualActionAuthorizationLevels))]
    internal class ActionCTILogProperty : ATVisualAction
    {
        internal ActionCTILogProperty()
        {
        }

        public override IATVisualParamObject GetParameter(
          string a_containerID,
          string a_objectID)
        {
            IATTConfigManager configManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
            IATTPBXManager pbxManager = configManager.PBXManager;
            // Only the first result of the GUID query is read, and an empty result falls through
            // to the exception below.
            IEnumerator enumerator = pbxManager.Query(ATTPBXQueryParam.ByGuid, a_objectID).GetEnumerator();
            if (enumerator.MoveNext())
            {
                ATTPBXObjectSerial current = (ATTPBXObjectSerial) enumerator.Current;
                ArrayList a_logModeOrder = new ArrayList();
                // The manager returns a table from log mode to display text and, through the ref
                // argument, fills a_logModeOrder with the modes in display order; both feed
                // CreateLogModeList.
                Hashtable logModeList = pbxManager.PBXLogModeList(ref a_logModeOrder);
                CFGCTILogParam visualParamObject = ParamObjectFactory.CreateCTILogParam(current.Name, current.ModifyTimeStamp, (int) current.LogMode, current.LogPath, this.CreateLogModeList(logModeList, a_logModeOrder), configManager.GeneralSettingsManager.PBXLogFolder);
                visualParamObject.AddChangeListener();
                return visualParamObject;
            }
            throw new Exception(ResX.Ids_Ex_noObjectWithGUIDFound(a_objectID));
        }

        /// <summary>
        /// Rebuilds the mode table as a dictionary whose insertion order follows a_logModeOrder,
        /// e.g. order [B, A] with table {A: "a", B: "b"} yields B then A. Every key of the table
        /// must occur in the order list, otherwise First throws InvalidOperationException. Modes in
        /// the order list but absent from the table are simply not added.
        /// </summary>
        private Dictionary<int, string> CreateLogModeList(
          Hashtable a_logModeList,
          ArrayList a_logModeOrder)
        {
            Dictionary<int, string> logModeList = new Dictionary<int, string>();
            var logModeOrder = a_logModeOrder.Cast<ATTPBXLogMode>().Select((l, i) => new { Index = i, LogMode = l });
            a_logModeList.Keys.Cast<ATTPBXLogMode>()
                .Select(k => new { Key = k, Value = a_logModeList[(object) k] })
                .OrderBy(i => logModeOrder.First(l => l.LogMode == i.Key).Index)
                .ForEach(i => logModeList.Add((int) i.Key, (string) i.Value));
            return logModeList;
        }

        public override ATVisualActionInfo GetActionInfo(
          string a_objectID,
          string a_objectType,
          object a_objectInfo)
        {
            ATVisualActionInfo actionInfo = new ATVisualActionInfo(this.ActionID, this.DisplayName);
            actionInfo.AddProperty("DefaultAction", "true");
            actionInfo.AddProperty("DisplayStyle", ATVisualServices.EnDisplayStyle.EnEdit);
            return actionInfo;
        }

        public override IATVisualActionResult Execute(
          string a_containerID,
          string a_objectID,
          IATVisualParamObject a_param)
        {
            try
            {
                CFGCTILogParam cfgLogParam = (CFGCTILogParam) a_param;
                IATTConfigManager configManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
                IATTPBXManager pbxManager = configManager.PBXManager;
                IEnumerator enumerator = pbxManager.Query(ATTPBXQueryParam.ByGuid, a_objectID).GetEnumerator();
                if (enumerator.MoveNext())
                {
                    ATTPBXObjectSerial current = (ATTPBXObjectSerial) enumerator.Current;
                    // Only the mode comes from the edited object; the path is set to an empty
                    // string rather than taken from it.
                    current.LogMode = (ATTPBXLogMode) cfgLogParam.LogMode;
                    current.LogPath = string.Empty;
                    pbxManager.Modify(ref current);
                }
                else
                {
                    throw new Exception(ResX.Ids_Ex_noObjectWithGUIDFound(a_objectID));
                }
            }
            catch (ATSecurityException ex)
            {
                // Security failures are returned with their own message and are not written to the
                // error log, unlike the general case below.
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.GetExceptionMessage()));
            }
            catch (Exception ex)
            {
                LogConfig.Generic.LOG_ERROR("ActionCTILogProperty.Execute", ex);
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
            }
            return new ATVisualActionResultOk();
        }

        public override string ActionID
        {
            get
            {
                return "CTILog.ActionIdChangeCTILogData";
            }
        }

        public override string DisplayName
        {
            get
            {
                return ResX.Ids_ActionCTILogProperty;
            }
        }
    }
}
