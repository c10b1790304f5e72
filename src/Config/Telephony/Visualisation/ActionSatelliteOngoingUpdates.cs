/*
 * Reports through GetParameter whether any satellite is currently updating or has finished an
 * update with errors. The answer is an ATVisualParamBoolean for a hidden action whose Execute does
 * nothing. Errors while reading satellite state come back as an ATVisualParamObjectError instead.
 */
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Satellite;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Config.Telephony.Visualisation
{
    internal class ActionSatelliteOngoingUpdates : ATVisualAction
    {
        public override string ActionID
        {
            get { return "Satellite.Container.ActionIdOngoingUpdates"; }
        }

        public override string DisplayName
        {
            get { return string.Empty; }
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            return new ATVisualActionResultOk();
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
        {
            var info = new ATVisualActionInfo(ActionID, DisplayName);
            info.AddProperty("Hidden", true);

            return info;
        }

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            try
            {
                var satelliteInfos = GetSatelliteInfos();
                // Any stops at the first satellite in either state, and because Select is lazy,
                // info for the remaining satellites is not fetched. With no satellites the result
                // is false.
                return new ATVisualParamBoolean(satelliteInfos.Any(HasOngoingUpdate));
            }
            catch (System.Exception exc)
            {
                return new ATVisualParamObjectError(exc.Message);
            }
        }

        private static IEnumerable<SMStatefulSatelliteInfo> GetSatelliteInfos()
        {
            var satMan = Base.Satellite.SatelliteManager;
            return satMan.GetSatellites().Select(satMan.GetSatelliteInfo);
        }

        private static bool HasOngoingUpdate(SMStatefulSatelliteInfo a_satInf)
        {
            // Every other state, including a finished update without errors, yields false.
            return a_satInf.State == StateMachine.States.Updating || a_satInf.State == StateMachine.States.AllUpdatedWithError;
        }
    }
}
