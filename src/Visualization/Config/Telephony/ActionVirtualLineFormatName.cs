/*
 * Computes formatted names for virtual lines without saving them. Execute takes the lines held in
 * a CFGVirtualLineFormatNameParm and rebuilds each as a telephony serial. When a user is supplied,
 * the virtual line manager syncs and formats each line against a throwaway user serial; otherwise
 * it formats the line alone. The results are returned in a new collection parameter. GetParameter
 * supplies nothing, so callers must build the parameter themselves.
 */
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Loader;
using CALBEREL.Atlas.Visualization.Config.User;
using System;
using System.Collections.Specialized;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// Formats the names of virtual lines.
    /// </summary>
    [ATVisualActionType(
         ActionType = ATVisualActionTypes.Modify,
         ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Standard)]
    internal class ActionVirtualLineFormatName : ATVisualAction
    {
        internal ActionVirtualLineFormatName()   // - must have internal ctor due to internal class
        {
        }

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            return null;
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
                CFGVirtualLineFormatNameParm cfgParam = a_param as CFGVirtualLineFormatNameParm;
                // A parameter of any other type returns an error result instead of throwing.
                if (cfgParam == null)
                    return new ATVisualActionResultError(new ATVisualParamObjectError(ResX.Ids_ErrActionWrongObjectType));

                IATTConfigManager configManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
                IATTVirtualLineManager virtualLineManager = configManager.VirtualLineManager;

                CFGVirtualLineCollectionParam parmNew = new CFGVirtualLineCollectionParam(new ListDictionary(), false);

                foreach (CFGVirtualLineParm cfgVirtual in cfgParam.VirtualLineCollection.VirtualLines.Values)
                {
                    // The SyncUserNumber of the incoming collection is passed for every line.
                    ATTVirtualLineObjectSerial virtualLineSerial = ParamObjectFactory.CreateVirtualLineSerial(cfgVirtual, cfgParam.VirtualLineCollection.SyncUserNumber);

                    if (cfgParam.User != null)
                    {
                        // The action manager is looked up again for each line.
                        ICFGActionManagerUser userActionManager = ATLoaderServices.GetObject("ConfigModule", "ActionManager.User") as ICFGActionManagerUser;
                        // Set dummy account information; object is never saved.
                        cfgParam.User.AccountName = "x";
                        // The placeholder values are written into the caller's own User object. A
                        // last name is filled in only when both names are blank, so a real name
                        // still reaches the formatter.
                        if (string.IsNullOrWhiteSpace(cfgParam.User.LastName) && string.IsNullOrWhiteSpace(cfgParam.User.FirstName))
                        {
                            cfgParam.User.LastName = "x";
                        }
                        cfgParam.User.Password = "x";
                        cfgParam.User.PasswordConfirm = "x";

                        // Empty GUIDs are passed as identifiers for the temporary user serial.
                        ATUserSerial userSerial = userActionManager.CreateUserSerialObject("User.ActionNew", ATGuid.EmptyGuid().ToString(), ATGuid.EmptyGuid().ToString(), cfgParam.User);

                        // Failures in sync or formatting are ignored, leaving that line as built
                        // from the parameter, and the loop goes on with the next line.
                        try
                        {
                            virtualLineManager.SyncPrimaryLine(ref virtualLineSerial, userSerial);
                            virtualLineManager.FormatName(ref virtualLineSerial, userSerial);
                        }
                        catch { }
                    }
                    else
                    {
                        // Without a user, the manager formats the name from the line alone.
                        virtualLineManager.FormatName(ref virtualLineSerial);
                    }

                    // Each processed line is stored in the new collection, which is what the
                    // caller receives on success.
                    parmNew.SetVirtualLine(ParamObjectFactory.CreateVirtualLineParm(virtualLineSerial));
                }

                return new ATVisualActionResultOk(parmNew);
            }
            catch (ATSecurityException ate)
            {
                // Security exceptions return their own message without logging; any other
                // exception is logged and its message returned.
                return new ATVisualActionResultError(new ATVisualParamObjectError(ate.GetExceptionMessage()));
            }
            catch (Exception ex)
            {
                LogConfig.Generic.LOG_ERROR("ActionVirtualLineFormatName.Execute", ex);
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
            }
        } // Execute

        public override string ActionID
        {
            get
            {
                return "VirtualLine.ActionVirtualLineFormatName";
            }
        } // Get ActionID

        public override string DisplayName
        {
            get
            {
                return ResX.Ids_ActionVirtualLineFormatName;
            }
        } // Get DisplayName
    } // ActionVirtualLineFormatName
} // namespace
