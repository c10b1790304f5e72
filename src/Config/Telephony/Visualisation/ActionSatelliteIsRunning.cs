using System.Linq;
using CALBEREL.Atlas.Satellite;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Telephony.Config.ATTConfigPBX;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Config.Base;

namespace CALBEREL.Atlas.Config.Telephony.Visualisation
{
  /// <summary>
  /// ActionSatelliteIsRunning
  /// </summary>
  [ATVisualActionLogging(LoggingEnabled = false)]
  [ATVisualActionType(ActionType = ATVisualActionTypes.EXECUTE, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.ANONYM)]
  internal class ActionSatelliteIsRunning : ATVisualAction
  {
    /// <summary>
    /// Action command name
    /// </summary>
    /// <value>'Satellite.ActionIdSatelliteIsRunning'</value>
    public override string ActionID => "Satellite.ActionIdSatelliteIsRunning";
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
      // Stays empty when the error occurs before satellite info is read.
      string host = string.Empty;
      try
      {
        ISatelliteManager satMan = Base.Satellite.SatelliteManager;
        if (ATGuid.IsValidGuid(a_objectID))
        {
          var parentGuid = new ATGuid(a_objectID);
          // The ID may be a satellite itself or a PBX assigned to one.
          bool isPbx = satMan.HasSatellite(parentGuid);
          var satelliteGuid = isPbx ? parentGuid : GetSatelliteGuid(parentGuid);
          // A PBX with no assigned satellite counts as success, since there is nothing to check.
          if (!isPbx && satelliteGuid.IsEmptyGuid) return new ATVisualActionResultOk(a_param);
          if (!satelliteGuid.IsEmptyGuid)
          {
            var satelliteInfo = satMan.GetSatelliteInfo(satelliteGuid);
            // Stored before the state check so errors below can name the host.
            host = satelliteInfo.SatelliteInfo.SatelliteHost;
            // Only the Running state counts as running; every other state gives an error with
            // the host.
            if (satelliteInfo.State == StateMachine.States.Running) return new ATVisualActionResultOk(a_param);
          }
        }

      }
      catch (ATSecurityException ex)
      {
        return new ATVisualActionResultError(new ATVisualParamObjectErrorSatellite(ex.GetExceptionMessage(), host));
      }
      catch (System.Exception ex)
      {
        return new ATVisualActionResultError(new ATVisualParamObjectErrorSatellite(ex.Message, host));
      }

      return new ATVisualActionResultError(new ATVisualParamObjectErrorSatellite(string.Empty, host));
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
      ret.AddProperty("Hidden", true);

      return ret;
    }

    /// <summary>
    /// return visualisation parameter
    /// </summary>
    /// <param name="a_containerID">Container-ID</param>
    /// <param name="a_objectID">Object-ID</param>
    /// <returns>currently there is no parameter defined</returns>
    public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
    {
      return null;
    }

    /// <summary>
    /// Determines the satellite assigned to a PBX
    /// </summary>
    /// <param name="a_pbxGuid">ID of the PBX</param>
    /// <returns>ID of the satellite, empty if none is found</returns>
    private ATGuid GetSatelliteGuid(ATGuid a_pbxGuid)
    {
      ATGuid satGuid = ATGuid.Empty;

      var atTelephony = new ATTConfigManager(true);
      var results = atTelephony.PBXManager.Query(ATTPBXQueryParam.ByGuid, a_pbxGuid.ToString());
      // Throws if the query returns more than one PBX; the caller turns that into an error.
      var item = results.Cast<ATTPBXObjectSerial>().SingleOrDefault();
      if (item != null)
      {
        var config = new FreeSwitch(item);
        satGuid = config.SatelliteID;

        // Detach ends the link of the config object to the serial once the ID has been read.
        config.Detach();
      }
      return satGuid;
    }
  }
}
