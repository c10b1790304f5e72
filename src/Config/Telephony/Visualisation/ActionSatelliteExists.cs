using CALBEREL.Atlas.Satellite;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Config.Base;

namespace CALBEREL.Atlas.Config.Telephony.Visualisation
{
  /// <summary>
  /// ActionSatelliteExists
  /// </summary>
  [ATVisualActionLogging(LoggingEnabled = false)]
  [ATVisualActionType(ActionType = ATVisualActionTypes.EXECUTE, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.ANONYM)]
  internal class ActionSatelliteExists : ATVisualAction
  {
    /// <summary>
    /// Action command name
    /// </summary>
    /// <value>'Satellite.ActionIdSatelliteExists'</value>
    public override string ActionID => "Satellite.ActionIdSatelliteExists";
    /// <summary>
    /// Empty display name; the action is hidden and called only by the client.
    /// </summary>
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
      try
      {
        ISatelliteManager satMan = Base.Satellite.SatelliteManager;
        // An invalid GUID or unknown satellite falls through to the error without a message.
        if (ATGuid.IsValidGuid(a_objectID) && satMan.HasSatellite(new ATGuid(a_objectID)))
          return new ATVisualActionResultOk(a_param);

      }
      catch (ATSecurityException ex)
      {
        return new ATVisualActionResultError(new ATVisualParamObjectError(ex.GetExceptionMessage()));
      }
      catch (System.Exception ex)
      {
        return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
      }

      // Error here means only "not found", not a failure.
      return new ATVisualActionResultError();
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

      // Hidden keeps the action out of menus.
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
      // No parameters; the object ID alone identifies the satellite.
      return null;
    }
  }
}
