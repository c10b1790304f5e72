/*
 * Stops a satellite through the satellite manager and records the action in the changelog. Execute
 * builds the guid from the object id and calls Stop. It then reads the satellite info and passes
 * it, with a shared resource text, to WriteChangelogAction from the base class. Security and other
 * exceptions become error results. GetActionInfo marks the action disabled whenever
 * IsActionValidInCurrentState rejects the object id.
 */
using System;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Config.Telephony.Visualisation
{
    [ATVisualActionLogging(LoggingEnabled = false)]
    [ATVisualActionType(ActionType = ATVisualActionTypes.Selection, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Viewing)]
    internal class ActionSatelliteStop : ActionSatelliteBase
    {
        public override string ActionID
        {
            get { return "Satellite.ActionIdStop"; }
        }

        public override string DisplayName
        {
            get { return ResX.Ids_ActionSatelliteStop; }
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            try
            {
                var satelliteGuid = new ATGuid(a_objectID);
                var satMan = Base.Satellite.SatelliteManager;
                satMan.Stop(satelliteGuid);
                // Info is read after Stop, so the changelog receives the satellite's details as
                // they are once that call returns.
                var info = satMan.GetSatelliteInfo(satelliteGuid).SatelliteInfo;
                // Uses the same resource text as the start action, so the two changelog entries
                // differ only in the info passed.
                WriteChangelogAction(info, ResX.Ids_ActionSatelliteExecuteAction);
                return new ATVisualActionResultOk();
            }
            catch (ATSecurityException exc)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(exc.GetExceptionMessage()));
            }
            catch (Exception exc)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(exc.Message));
            }
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
        {
            var info = new ATVisualActionInfo(ActionID, DisplayName);

            // The action stays listed when it is not valid; only the Disabled property is added.
            if (!IsActionValidInCurrentState(a_objectID))
            {
                info.AddProperty("Disabled", true);
            }

            return info;
        }

        public override IATVisualParamObject GetParameter(string containerID, string objectID)
        {
            return null;
        }
    }
}
