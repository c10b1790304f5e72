/*
 * Adds a display-only Transactions action to a PBX object, visible only when that PBX has the
 * AVMFritzBox type. Execute does nothing. The work is in GetActionInfo, which queries the PBX
 * manager of the telephony config manager by the object's GUID and sets Hidden from the type of
 * the first result.
 */
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.User;
using System;
using System.Collections;
using CALBEREL.Atlas.Visualization;
using D = CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    #region ActionPBXTransactions

    [ATVisualActionLoggingAttribute(LoggingEnabled = false)]
    [ATVisualActionTypeAttribute(ActionType = ATVisualActionTypes.ObjectDisplayAction, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Global)]
    internal class ActionPBXTransactions : ATVisualAction
    {
        internal ActionPBXTransactions()
        {

        }

        public override string ActionID
        {
            get
            {
                return "PBX.ActionIdTransactions";
            }
        }

        public override string DisplayName
        {
            get
            {
                return CALBEREL.Atlas.Config.Base.ResX.Ids_ActionPBXTransactions;
            }
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            // Returns Ok without a parameter object, since the action only displays.
            return new ATVisualActionResultOk();
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, Object a_objectInfo)
        {
            ATVisualActionInfo info = new ATVisualActionInfo(ActionID, DisplayName);

            info.AddProperty("DisplayStyle", ATVisualServices.EnDisplayStyle.DisplayOnly);

            //show this action only if the first PBX found is an AVM Fritz!Box
            D.IATTConfigManager atConfig = ConfigVisTelephonyServices.GetTelephonyConfigManager();
            D.IATTPBXManager PBXManager = atConfig.PBXManager;

            // a_objectID is used as the GUID query value. If the query yields no PBX, the loop
            // body never runs and Hidden stays unset.
            ArrayList alPBX = PBXManager.Query(D.ATTPBXQueryParam.GuidQuery, a_objectID);
            // The foreach casts each element to ATTPBXObjectSerial, and the unconditional break
            // means only the first element is examined. Example: a first PBX of any type other
            // than AVMFritzBox hides the action, whatever follows it.
            foreach (ATTPBXObjectSerial pbx in alPBX)
            {
                if (pbx.PBXType != CALBEREL.Atlas.Telephony.Config.ATTPBXType.AVMFritzBox)
                {
                    info.AddProperty("Hidden", true);
                }
                break;
            }
            return info;
        }

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
          return null;
        }
    }
    #endregion
}
