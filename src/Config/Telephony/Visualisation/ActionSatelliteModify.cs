/*
 * Edits a satellite's name, description and monitoring flag through a popup that is the default
 * action for a satellite. GetParameter builds the CFGSatellite shown to the user from the
 * satellite manager. Execute writes the edited values back and then asks the manager to apply
 * monitoring.
 */
using System.Threading.Tasks;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Satellite;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Config.Telephony.Visualisation
{
    [ATVisualActionLogging(LoggingEnabled = true)]
    [ATVisualActionType(ActionType = ATVisualActionTypes.Modify, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Editor)]
    internal class ActionSatelliteModify : ATVisualAction
    {
        public override string ActionID
        {
            get { return "Satellite.ActionIdModify"; }
        }

        public override string DisplayName
        {
            get { return ResX.Ids_ActionSatelliteEdit; }
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            var param = a_param as CFGSatellite;
            // Unlike the log actions, a parameter of the wrong type is reported as an error rather
            // than passed through.
            if (null == param)
                return new ATVisualActionResultError(new ATVisualParamObjectError(ResX.Ids_ErrWrongParameter(a_param)));

            var satMan = Base.Satellite.SatelliteManager;

            try
            {
                // If ATGuid.Parse throws on the id, the exception lands in the general catch and
                // becomes an error result.
                var satGuid = ATGuid.Parse(a_objectID);
                satMan.Modify(satGuid, param.Name, param.Description, param.IsMonitoringActive).Wait();
                // Runs only after the Modify task has completed, because each call blocks with
                // Wait.
                TrySetMonitoring(satMan, satGuid).Wait();
                return new ATVisualActionResultOk(a_param);
            }
            catch (ATSecurityException exc)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(exc.GetExceptionMessage()));
            }
            catch (System.Exception exc)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(exc.Message));
            }
        }

        /// <summary>
        /// An InvalidOperationException from SetMonitoring is swallowed, so the edit still counts
        /// as successful. Other exceptions propagate through Wait to the catch blocks in Execute.
        /// </summary>
        private static async Task TrySetMonitoring(ISatelliteManager a_satManager, ATGuid a_satelliteGuid)
        {
            try
            {
                await a_satManager.SetMonitoring(a_satelliteGuid);
            }
            catch (System.InvalidOperationException)
            {
            }
        }
        
        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
        {
            var info = new ATVisualActionInfo(ActionID, DisplayName);
            info.AddProperty("DefaultAction", true);
            info.AddProperty("DisplayStyle", Visualization.ATVisualServices.EnDisplayStyle.popup);

            return info;
        }

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            // Creates a fresh factory on each call. The satellite identified by a_objectID
            // supplies the current values that fill the form.
            var factory = new ParamObjectFactorySatellite(Base.Satellite.SatelliteManager);
            return factory.CreateParamFromSatellite(new ATGuid(a_objectID));
        }
        
    }
}
