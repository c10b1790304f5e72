/*
 * Loads a single virtual line by GUID for display. GetParameter queries the virtual line manager
 * with a_objectID, converts the first match into a CFGVirtualLineParm, and throws when none is
 * found. Execute changes nothing and always returns Ok.
 */
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;
using System;
using System.Collections;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// Get a configured Virtual Line by its GUID.
    /// </summary>
    [ATVisualActionType(
     ActionType = ATVisualActionTypes.Container,
     ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Standard
  )]
    internal class ActionVirtualLineProperty : ATVisualAction
    {
        internal ActionVirtualLineProperty()   // - must have internal ctor due to internal class
        {
        }

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            IATTConfigManager configManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
            IATTVirtualLineManager virtualLineManager = configManager.VirtualLineManager;
            // a_objectID is passed to the query as the GUID string.
            ArrayList queryRes = virtualLineManager.Query(ATTVirtualLineQueryParam.Guid, a_objectID);

            IEnumerator oEnumerator = queryRes.GetEnumerator();

            // Only the first result is used, even if the query returns several.
            if (oEnumerator.MoveNext())
            {
                ATTVirtualLineObjectSerial virtualSerial = (ATTVirtualLineObjectSerial)oEnumerator.Current;
                CFGVirtualLineParm cfgVirtual = ParamObjectFactory.CreateVirtualLineParm(virtualSerial);
                return cfgVirtual;
            }
            // With no match, an Exception with a localized message naming the GUID is thrown
            // rather than an error result returned, so callers must handle it as an exception.
            throw new Exception(ResX.Ids_Ex_noObjectWithGUIDFound(a_objectID));
        } // GetParameter

        public override ATVisualActionInfo GetActionInfo(
         string a_objectID, 
         string a_objectType, 
         object a_objectInfo)
        {
            return new ATVisualActionInfo(ActionID, DisplayName);  // DisplayName is the Name in the ATCapiSetup
        } // GetActionInfo

        public override IATVisualActionResult Execute(string a_containerID, 
            string a_objectID, 
            IATVisualParamObject a_param)
        {
            // No changes are applied, and a_param is ignored.
            return new ATVisualActionResultOk();
        } // Execute

        public override string ActionID
        {
            get
            {
                return "VirtualLine.ActionVirtualLineProperty";
            }
        } // Get ActionID

        public override string DisplayName
        {
            get
            {
                return ResX.Ids_ActionVirtualLineProperty;
            }
        } // Get DisplayName
    } // ActionVirtualLineProperty
} // namespace
