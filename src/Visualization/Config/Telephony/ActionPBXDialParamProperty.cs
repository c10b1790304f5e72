/*
 * Shows and saves the dial parameters that belong to a PBX. GetParameter and Execute first look up
 * the PBX by its object GUID through the telephony config manager's PBX query. They then pass the
 * PBX's DialParamGuid as a string to GetDialParam or SaveAsDialParamSerial, and throw when no PBX
 * is found. GetActionInfo hides the action for a PBX whose DialParamGuid is empty.
 */
using System;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [ATVisualActionType(ActionType = ATVisualActionTypes.ObjectSerialProperties, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Public)]
    class ActionPBXDialParamProperty : ActionDialParamPropertyBase
    {
        public override string ActionID
        {
            get { return "PBX.ActionIdDialParamProperty"; }
        }

        public override string DisplayName
        {
            get { return ResX.Ids_ActionPBXDialParamProperty; }
        }

        internal ActionPBXDialParamProperty()
        {
        }

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            IATTConfigManager teleConfigManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();

            ATTPBXObjectSerial pbxObjectSerial;
            // With a PBX found, its DialParamGuid as a string selects which dial parameter object
            // GetDialParam returns.
            if (TryGetPBXObjectSerial(a_objectID, teleConfigManager, out pbxObjectSerial))
                return GetDialParam(pbxObjectSerial == null ? null : pbxObjectSerial.DialParamGuid.ToString(), teleConfigManager);

            // Failure is thrown as an exception rather than returned as an error result; its
            // message is built from the object ID.
            throw new Exception(ResX.Ids_Ex_noObjectWithGUIDFound(a_objectID));
        }

        /// <summary>
        /// Only the first item the query returns is examined. If it is an ATTPBXObjectSerial, the
        /// method returns true with it, and otherwise false with null; later items are never looked
        /// at. An empty query result also gives false and null.
        /// </summary>
        public bool TryGetPBXObjectSerial(string a_objectID, IATTConfigManager a_telConfigManager, out ATTPBXObjectSerial a_pbxObjectSerial)
        {
            IATTPBXManager pbxManager = a_telConfigManager.PBXManager;

            foreach (object objectSerial in pbxManager.Query(ATTPBXQueryParam.GUID, a_objectID))
            {
                a_pbxObjectSerial = objectSerial as ATTPBXObjectSerial;
                if (a_pbxObjectSerial != null)
                    return true;
                else
                {
                    a_pbxObjectSerial = null;
                    return false;
                }
            }

            a_pbxObjectSerial = null;
            return false;
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
        {
            ATVisualActionInfo vai = new ATVisualActionInfo(ActionID, DisplayName);

            IATTConfigManager configManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();

            ATTPBXObjectSerial pbxObj;
            // A found PBX with an empty DialParamGuid gets Hidden. A PBX with dial parameters, and
            // also an object ID for which no PBX is found, get the Result display style instead.
            if (TryGetPBXObjectSerial(a_objectID, configManager, out pbxObj) && pbxObj.DialParamGuid.IsEmptyGuid)
                vai.AddProperty("Hidden", true);
            else
                vai.AddProperty("DisplayStyle", Visualization.ATVisualServices.EnDisplayStyle.Result);

            return vai;
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            IATTConfigManager teleConfigManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();

            ATTPBXObjectSerial pbxObjectSerial;
            // Saving uses the same lookup as GetParameter: SaveAsDialParamSerial receives the
            // PBX's DialParamGuid as a string together with the edited parameter.
            if (TryGetPBXObjectSerial(a_objectID, teleConfigManager, out pbxObjectSerial))
                return SaveAsDialParamSerial(pbxObjectSerial == null ? null : pbxObjectSerial.DialParamGuid.ToString(), a_param);

            throw new Exception(ResX.Ids_Ex_noObjectWithGUIDFound(a_objectID));
        }
    }
}
