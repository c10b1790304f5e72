using System;
using CALBEREL.Atlas.Satellite;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.Config.Telephony;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Config.Base;

namespace CALBEREL.Atlas.Config.Telephony.Visualisation
{
  /// <summary>
  /// ActionSatelliteDeleteLogFiles
  /// </summary>
  [ATVisualActionLogging(LoggingEnabled = false)]
  [ATVisualActionType(ActionType = ATVisualActionTypes.EXECUTE, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.ANONYM)]
  internal class ActionSatelliteDeleteLogFiles : ActionSatelliteBase
  {
    /// <summary>
    /// Action command name
    /// </summary>
    /// <value>'Satellite.ActionIdDeleteLogFiles</value>
    public override string ActionID => "Satellite.ActionIdDeleteLogFiles";

    /// <summary>
    /// Action 'Menu item'
    /// </summary>
    /// <value>string.Empty</value>
    public override string DisplayName => string.Empty;


    /// <summary>
    /// called to execute command.
    /// </summary>
    /// <param name="a_containerID">Objektcontainerbezeichner</param>
    /// <param name="a_objectID">Ausgewähltes Objekt</param>
    /// <param name="a_param">Editierbare Eigenschaften des Objekts</param>
    /// <returns>Rückmeldung IATVisualActionResult</returns>
    public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
    {
      // Any other parameter type is passed back as success and nothing is deleted.
      if (!(a_param is CFGPBXLogsDeleteLogfiles pbxLogsDeleteLogfiles))
      {
        return new ATVisualActionResultOk(a_param);
      }

      try
      {
        ISatelliteManager satMan = Base.Satellite.SatelliteManager;
        // Read before deleting so the change log can still name the satellite.
        var satelliteInfo = satMan.GetSatelliteInfo(pbxLogsDeleteLogfiles.GuidPBX);
        // DeleteRecent wins when both flags are set; with neither set nothing is deleted, yet the
        // change log is still written.
        if (pbxLogsDeleteLogfiles.DeleteRecent == true)
        {
          // Wait blocks until deletion ends; a failure surfaces wrapped and is reported by the
          // general handler.
          satMan.DeleteLogFiles(pbxLogsDeleteLogfiles.GuidPBX, true).Wait();
        }
        else if (pbxLogsDeleteLogfiles.DeleteActive == true)
        {
          satMan.DeleteLogFiles(pbxLogsDeleteLogfiles.GuidPBX, false).Wait();
        }
        WriteChangelog(satelliteInfo.SatelliteInfo, ResX.Ids_ActionSatelliteDeleteLogFilesChangelog);
      }
      catch (ATSecurityException ex)
      {
        // Security errors use their own message text rather than the raw exception message.
        return new ATVisualActionResultError(new ATVisualParamObjectError(ex.GetExceptionMessage()));
      }
      catch (Exception ex)
      {
        return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
      }

      return new ATVisualActionResultOk(a_param);
    }

    /// <summary>
    /// Returns information on the current action
    /// </summary>
    /// <param name="a_objectID">Selected object</param>
    /// <param name="a_objectType">current visualisation state as Indication for the action</param>
    /// <param name="a_objectInfo">view-specific info object </param>
    /// <returns>Status information on the action</returns>
    public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
    {
      ATVisualActionInfo ret = new ATVisualActionInfo(this.ActionID, this.DisplayName);

      // Hidden keeps the action out of menus; it is only triggered by the client directly.
      ret.AddProperty("Hidden", true);

      return ret;
    }

    /// <summary>
    /// return visualisation parameter
    /// </summary>
    /// <param name="a_containerID">Container-ID</param>
    /// <param name="a_objectID">Object-ID</param>
    /// <returns></returns>
    public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
    {
      return new CFGPBXLogsDeleteLogfiles();
    }
  }
}
