/*
 * Lists the log files of one satellite, or of every satellite the manager knows, and stores them
 * on a CFGPBXLogsLogfiles parameter for a hidden selection action. Execute fills param.Logs with
 * tuples of satellite id string, component name, file path and creation time. Within each
 * satellite the files are ordered by component name. Any exception is turned into an error result,
 * which carries the satellite host when one was resolved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.Config.Telephony;

namespace CALBEREL.Atlas.Config.Telephony.Visualisation
{
    [ATVisualActionLogging(LoggingEnabled = false)]
    [ATVisualActionType(ActionType = ATVisualActionTypes.Selection, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Viewing)]
    internal class ActionSatelliteContainerLogFiles : ATVisualAction
    {
        public override string ActionID
        {
            get { return "Satellite.ActionIdContainerLogFiles"; }
        }

        public override string DisplayName
        {
            get { return string.Empty; }
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            var param = a_param as CFGPBXLogsLogfiles;
            // Parameters of any other type are handed back unchanged as a success, and nothing is
            // listed.
            if (null == param) return new ATVisualActionResultOk(a_param);

            // Declared outside the try so that both catch blocks can report it. It stays empty
            // unless the single-satellite branch got as far as reading the host.
            var satelliteHost = string.Empty;
            try
            {
                var allLogFiles = new List<Tuple<string, string, string, DateTime>>();

                var satMan = Base.Satellite.SatelliteManager;
                
                if (param.GuidPBX.HasValue)
                {
                    var satInfo = satMan.GetSatelliteInfo(param.GuidPBX.Value);
                    satelliteHost = satInfo.SatelliteInfo.SatelliteHost;
                    // .Result blocks until the manager's asynchronous listing has completed.
                    var logFiles = satMan.GetAllLogFiles(param.GuidPBX.Value).Result;
                    allLogFiles.AddRange(logFiles.OrderBy(l => l.ComponentName).Select(l => new Tuple<string, string, string, DateTime>(param.GuidPBX.ToString(), l.ComponentName, l.FilePath, l.CreationTime)));
                    // NamePBX is set only in this branch. When all satellites are listed, it keeps
                    // whatever value it arrived with.
                    param.NamePBX = satInfo.SatelliteInfo.SatelliteName;
                }
                else
                {
                    var satellites = satMan.GetSatellites();
                    // Satellites are appended in the order GetSatellites yields them. The final
                    // array is therefore grouped per satellite and sorted by component only within
                    // each group.
                    foreach (var satellite in satellites)
                    {
                        var logFiles = satMan.GetAllLogFiles(satellite).Result;
                        allLogFiles.AddRange(logFiles.OrderBy(l => l.ComponentName).Select(l => new Tuple<string, string, string, DateTime>(satellite.ToString(), l.ComponentName, l.FilePath, l.CreationTime)));
                    }
                }
                
                param.Logs = allLogFiles.ToArray();
            }
            catch (Atlas.Security.ATSecurityException exc)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectErrorSatellite(exc.GetExceptionMessage(), satelliteHost));
            }
            catch (Exception exc)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectErrorSatellite(exc.Message, satelliteHost));
            }

            return new ATVisualActionResultOk(a_param);
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
        {
            var info = new ATVisualActionInfo(ActionID, DisplayName);
            info.AddProperty("Hidden", true);

            return info;
        }

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            return null;
        }
    }
}
