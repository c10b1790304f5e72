/*
 * Saves edits to a user's virtual lines in one batch. GetParameter delegates to
 * ActionGetVirtualLines, and Execute takes back the resulting CFGVirtualLineCollectionParam and
 * loads the user named by a_objectID. It collects the GUIDs of removed lines, turns each remaining
 * line into an updated serial, and hands both sets to the virtual line manager's MultiUpdate. The
 * first exception reported by primary line sync or by MultiUpdate becomes an error result with
 * code 1.
 */
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.Visualization;
using System;
using System.Collections;
using System.Linq;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// Let you modify virtual lines.
    /// </summary>
    [ATVisualActionType(
        ActionType = ATVisualActionTypes.Modify,
        ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Standard)]
    internal class ActionVirtualLineModify : ATVisualAction
    {
        internal ActionVirtualLineModify()   // - must have internal ctor due to internal class
        {
        }

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            return new ActionGetVirtualLines().GetParameter(a_containerID, a_objectID);
        } // GetParameter

        public override ATVisualActionInfo GetActionInfo(
string a_objectID,
string a_objectType,
object a_objectInfo)
        {
            return new ATVisualActionInfo(ActionID, DisplayName);  // DisplayName is the Name in the ATCapiSetup
        } // GetActionInfo

        public override IATVisualActionResult Execute(
            string a_containerID,
            string a_objectID,
            IATVisualParamObject a_param)
        {
            try
            {
                // This is a direct cast: a parameter of another type throws, is logged by the
                // general handler and is returned as an error.
                CFGVirtualLineCollectionParam configParam = (CFGVirtualLineCollectionParam)a_param;
                IATTConfigManager configManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
                IATTVirtualLineManager virtualLineManager = configManager.VirtualLineManager;
                IATUserManager userManager = CALBEREL.Atlas.Config.Base.User.UserManager;
                ATUserSerial userSerial = userManager.UserGet(new ATGuid(a_objectID), ATUserIncludeFlag.TELEPHONY, false, ATUserIncludeFlag.NONE);

                ATGuidCollection removedLinesGUIDsList = new ATGuidCollection();
                // Copies each key into its entry's Guid so the entries can be ordered and read by
                // value next. ToArray snapshots the keys before the entries are touched.
                foreach (ATGuid g in configParam.RemovedLines.Keys.Cast<ATGuid>().ToArray())
                {
                    ((CFGVirtualLineParm)configParam.RemovedLines[g]).Guid = g;
                }
                // Removed lines are listed by descending ChildIndex; for child indices 1, 3 and 2
                // the GUIDs are added in the order 3, 2, 1.
                foreach (ATGuid g in configParam.RemovedLines.Values.Cast<CFGVirtualLineParm>().OrderByDescending(v => v.ChildIndex).Select(v => v.Guid))
                {
                    removedLinesGUIDsList.Add(g);
                }

                ArrayList serialsToUpdate = new ArrayList();
                foreach (CFGVirtualLineParm virtualPar in configParam.VirtualLines.Values)
                {
                    ATGuid virtualGuidParm = virtualPar.Guid;

                    // Lines with an empty GUID are skipped and are not saved.
                    if (!virtualGuidParm.Equals(ATGuid.EmptyGuid()))
                    {
                        ArrayList qres = virtualLineManager.Query(ATTVirtualLineQueryParam.Guid, virtualPar.Guid.ToString());

                        ATTVirtualLineObjectSerial virtualLineSerial = null;

                        // A GUID with no stored line gets a fresh serial from GetNew, which is
                        // then filled from the parameter.
                        if (qres.Count > 0)
                        {
                            virtualLineSerial = (ATTVirtualLineObjectSerial)qres[0];
                        }
                        else
                        {
                            virtualLineSerial = virtualLineManager.GetNew();
                        }
                        // The last argument is true only when the collection uses a dynamic
                        // primary line and this line is the primary one.
                        virtualLineSerial = ParamObjectFactory.UpdateVirtualLineSerial(virtualLineSerial, virtualPar, configParam.SyncUserNumber, configParam.DynamicPrimaryLine && virtualPar.Guid == configParam.GetPrimaryVirtualLine().Guid);
                        try
                        {
                            // The primary line (ChildIndex 0) is synced with the user only when
                            // its number changed and it was not chosen from the list. A sync
                            // failure returns an error before MultiUpdate, so no line is saved.
                            if (virtualLineSerial.ChildIndex == 0 && configParam.PrimaryLineNumberChanged && !configParam.PrimaryLineChooseOverList)
                            {
                                virtualLineManager.SyncPrimaryLine(ref virtualLineSerial, userSerial);
                            }
                        }
                        catch (Exception exc)
                        {
                            return new ATVisualActionResultError(new ATVisualParamObjectError(exc.Message, 1));
                        }
                        // A line left without a name gets one formatted from the user.
                        if (virtualLineSerial.Name.Length == 0)
                        {
                            virtualLineManager.FormatName(ref virtualLineSerial, userSerial);
                        }
                        serialsToUpdate.Add(virtualLineSerial);
                    }
                }
                // Updates and removals go to the manager together in one call.
                ArrayList res = virtualLineManager.MultiUpdate(serialsToUpdate, removedLinesGUIDsList);
                try
                {
                    // Only Exception elements count as failures. An exception while walking the
                    // results is ignored, and the action still returns Ok.
                    foreach (object o in res)
                    {
                        if (o is Exception)
                        {
                            return new ATVisualActionResultError(new ATVisualParamObjectError(((Exception)o).Message, 1));
                        }
                    }
                }
                catch { }
            }
            catch (ATSecurityException ate)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(ate.GetExceptionMessage()));
            }
            catch (Exception ex)
            {
                LogConfig.Generic.LOG_ERROR("ActionVirtualLineModify.Execute", ex);
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
            }
            return new ATVisualActionResultOk();
        } // Execute

        public override string ActionID
        {
            get
            {
                return "VirtualLine.ActionVirtualLineModify";
            }
        } // Get ActionID

        public override string DisplayName
        {
            get
            {
                return ResX.Ids_ActionVirtualLineModify;
            }
        } // Get DisplayName
    } // ActionVirtualLineModify
} // namespace
