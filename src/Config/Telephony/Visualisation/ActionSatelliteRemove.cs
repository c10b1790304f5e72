/*
 * Deletes a satellite after a confirmation prompt, unless the FreeSwitch-type PBX configuration
 * points at it. Execute checks the first PBX of that type found by query. If its SatelliteID
 * equals the satellite being removed, the removal is refused with a message naming that PBX.
 * Otherwise the satellite's info is read, the removal is started and a changelog entry is written
 * through the base class. GetActionInfo disables the action when IsActionValidInCurrentState
 * rejects the object id.
 */
using System;
using System.Linq;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Config.Telephony.Visualisation
{
    [ATVisualActionLogging(LoggingEnabled = false)]
    [ATVisualActionType(ActionType = ATVisualActionTypes.Delete, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Viewing)]
    internal class ActionSatelliteRemove : ActionSatelliteBase
    {
        public override string ActionID
        {
            get { return "Satellite.ActionIdRemove"; }
        }

        public override string DisplayName
        {
            get { return ResX.Ids_ActionSatelliteRemove; }
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            try
            {
                var satelliteGuid = new ATGuid(a_objectID);
                var (isUsed, error) = IsSatelliteUsedByFreeSwitch(satelliteGuid);

                if (isUsed)
                {
                    return new ATVisualActionResultError(new ATVisualParamObjectError(error));
                }
                
                var satMan = Base.Satellite.SatelliteManager;
                // Captured before the removal starts, so WriteChangelog receives this snapshot
                // rather than state read afterwards.
                var info = satMan.GetSatelliteInfo(satelliteGuid).SatelliteInfo;
                // Wait with a timeout returns after at most two seconds, whether or not the
                // removal task has finished. Its boolean result is not used, so the changelog
                // entry and the success result follow in either case.
                satMan.RemoveSatellite(satelliteGuid).Wait(TimeSpan.FromSeconds(2));
                WriteChangelog(info, ResX.Ids_ActionSatelliteRemoveChangeLog);
                return new ATVisualActionResultOk();
            }
            catch (Atlas.Security.ATSecurityException exc)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(exc.GetExceptionMessage()));
            }
            catch (System.Exception exc)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(exc.Message));
            }
        }

        private (bool isUsed, string error) IsSatelliteUsedByFreeSwitch(ATGuid a_satelliteGuid)
        {
            // Short-circuits: when no FreeSwitch-type PBX is configured, the satellite counts as
            // unused and no config object is built.
            if (TryGetFreeSwitchSerialObjects(out var freeswitchSO) && IsFreeSwitchUsingSatellite(freeswitchSO, a_satelliteGuid))
            {
                return (true, GetError(freeswitchSO));
            }
            return (false, string.Empty);
        }

        private bool TryGetFreeSwitchSerialObjects(out ATTPBXObjectSerial a_serial)
        {
            var config = new ATTConfigManager(true);
            var serialObjectList = config.PBXManager.Query(ATTPBXQueryParam.PBXType, ATTPBXType.FreeSwitch.ToString());
            // Only the first PBX returned by the query is examined, even if there are several.
            a_serial = serialObjectList.Cast<ATTPBXObjectSerial>().FirstOrDefault();
            return null != a_serial;
        }

        private bool IsFreeSwitchUsingSatellite(ATTPBXObjectSerial a_serial, ATGuid a_satelliteId)
        {
            var configuredId = ATGuid.Empty;
            FreeSwitchConfig(a_serial, c => configuredId = c.SatelliteID);
            return a_satelliteId == configuredId;
        }

        private string GetError(ATTPBXObjectSerial a_serial)
        {
            var name = string.Empty;
            FreeSwitchConfig(a_serial, c => name = c.Name);
            return ResX.Ids_ActionSatelliteRemoveSatelliteIsUsedByXcc(name);
        }

        /// <summary>
        /// Wraps the serial object in a config object just long enough for the callback to read
        /// from it, then detaches it. IsFreeSwitchUsingSatellite and GetError each build their own
        /// instance.
        /// </summary>
        private void FreeSwitchConfig(ATTPBXObjectSerial a_serial, Action<ATTConfigPBX.FreeSwitch> a_useConfig)
        {
            var cfgObj = new ATTConfigPBX.FreeSwitch(a_serial);
            a_useConfig(cfgObj);
            cfgObj.Detach();
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
        {
            var info = new ATVisualActionInfo(ActionID, DisplayName);
            info.AddProperty("ConfirmText", ResX.Ids_ActionSatelliteRemoveConfirmation);

            if (!IsActionValidInCurrentState(a_objectID))
            {
                info.AddProperty("Disabled", true);
            }

            return info;
        }

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            return null;
        }
    }
}
