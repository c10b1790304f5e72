/*
 * Reads the text of one log file from a satellite for a hidden selection action and stores it in a
 * CFGPBXLogsLogfile parameter. Execute resolves the satellite from the object id, which may be a
 * satellite guid or a PBX guid mapped through GetSatelliteGuid. It downloads the file only if its
 * path appears in that satellite's listing, and keeps the tail given by TruncateIfNecessary. When
 * nothing readable remains, it falls back to a resource message. Failures come back as error
 * results.
 */
using System;
using System.IO;
using System.Linq;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Visualization;

namespace CALBEREL.Atlas.Config.Telephony.Visualisation
{
    [ATVisualActionLogging(LoggingEnabled = false)]
    [ATVisualActionType(ActionType = ATVisualActionTypes.Selection, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Viewing)]
    internal class ActionSatelliteLogFile : ATVisualAction
    {
        public override string ActionID
        {
            get
            {
                return "Satellite.ActionIdLogFile";
            }
        }

        public override string DisplayName
        {
            get { return String.Empty; }
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            var param = a_param as Visualization.Config.Telephony.CFGPBXLogsLogfile;
            if (null == param) return new ATVisualActionResultOk(a_param);

            try
            {
                var satMan = Base.Satellite.SatelliteManager;
                var satGuid = ATGuid.Empty;
                // If a_objectID is not a valid guid, satGuid stays ATGuid.Empty and is passed to
                // the manager as it is.
                if (ATGuid.IsValidGuid(a_objectID))
                {
                    var guid = new ATGuid(a_objectID);
                    satGuid = satMan.HasSatellite(guid) ? guid : GetSatelliteGuid(guid);
                }

                var logFiles = satMan.GetAllLogFiles(satGuid).Result;
                // The requested path must match a listed FilePath exactly, using ordinal and
                // therefore case-sensitive comparison. Otherwise no download is made and the log
                // is set empty.
                if (logFiles.Any(l => string.Equals(l.FilePath, param.Path, StringComparison.Ordinal)))
                {
                    using (var stream = satMan.DownloadFile(satGuid, param.Path).Result)
                    {
                        // Rewinds the downloaded stream so the reader starts at its first byte.
                        stream.Seek(0, SeekOrigin.Begin);
                        using (var reader = new StreamReader(stream))
                        {
                            var log = reader.ReadToEnd();
                            param.Log = TruncateIfNecessary(log, param.MaxLength);
                        }
                    }
                }
                else
                {
                    param.Log = string.Empty;
                }

                // Covers both an unlisted path and a file that is empty or holds only whitespace.
                if (string.IsNullOrWhiteSpace(param.Log))
                {
                    param.Log = ResX.Ids_LogfileMissingOrEmpty(param.Path);
                }
            }
            catch (Atlas.Security.ATSecurityException exc)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(exc.GetExceptionMessage()));
            }
            catch (Exception exc)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(exc.Message));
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

        /// <summary>
        /// Keeps the last half of a_maxLength characters. With a_maxLength 1000 the limit is 500,
        /// so an 800-character log is cut to its final 500 characters. A limit that rounds to zero
        /// or below, such as a_maxLength 1, leaves the log whole.
        /// </summary>
        private string TruncateIfNecessary(string a_log, int a_maxLength)
        {
            if (string.IsNullOrEmpty(a_log)) return a_log;
            var maxLength = (int)(a_maxLength * 0.5);
            if (maxLength > 0 && maxLength < a_log.Length)
            {
                a_log = a_log.Substring(a_log.Length - maxLength);
            }

            return a_log;
        }

        private ATGuid GetSatelliteGuid(ATGuid a_pbxGuid)
        {
            var satelliteGuid = ATGuid.Empty;
            var config = new Atlas.Telephony.Config.ATTConfigManager(true);
            var serialObjectList = config.PBXManager.Query(Atlas.Telephony.Config.ATTPBXQueryParam.PBXId, a_pbxGuid.ToString());
            // SingleOrDefault yields null when no PBX matches and throws when several do. That
            // exception reaches the general catch in Execute.
            var freeSwitchObject = serialObjectList.Cast<Atlas.Telephony.Config.ATTPBXObjectSerial>().SingleOrDefault();

            if (freeSwitchObject != null)
            {
                var cfgObj = new Atlas.Telephony.Config.ATTConfigPBX.FreeSwitch(freeSwitchObject);
                satelliteGuid = cfgObj.SatelliteID;
                // The config object is detached once SatelliteID has been read.
                cfgObj.Detach();
            }

            return satelliteGuid;
        }
    }
}
