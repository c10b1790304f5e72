/*
 * Shared helpers for satellite actions. One checks whether this action is allowed in the
 * satellite's current state. Two changelog writers record the action under the current user's full
 * name, a fixed container path and the superadmin flag.
 */
using CALBEREL.Atlas.Visualization;
using System;
using System.Linq;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Satellite;

namespace CALBEREL.Atlas.Config.Telephony.Visualisation
{
  /// <summary>
  /// ActionSatelliteBase
  /// </summary>
  internal abstract class ActionSatelliteBase : ATVisualAction
  {
    #region method

    protected bool IsActionValidInCurrentState(string a_objectID)
    {
      var factory = new ParamObjectFactorySatellite(Base.Satellite.SatelliteManager);
      var satParam = factory.CreateParamFromSatellite(new ATGuid(a_objectID));
      // The check is exact membership of this ActionID in the list built for the satellite.
      return satParam.ValidActionsInCurrentState.Contains(this.ActionID);
    }

    protected void WriteChangelogAction(SMSatelliteInfoBase a_satInfo, Func<object, object, string> a_description)
    {
      // The description delegate receives the display name first and the satellite text second;
      // WriteChangelog passes only the satellite text.
      ATVisualActionLogging.Log(
        ActionID,
        Admin(),
        a_description(DisplayName, SatDisplayName(a_satInfo)),
        SatelliteContainerName(),
        null,
        IsSuperAdmin()
      );
    }

    protected void WriteChangelog(SMSatelliteInfoBase a_satInfo, Func<object, string> a_description)
    {
      ATVisualActionLogging.Log(
        ActionID,
        Admin(),
        a_description(SatDisplayName(a_satInfo)),
        SatelliteContainerName(),
        null,
        IsSuperAdmin()
      );
    }

    private static string Admin() => ATAuthenticationServices.ClientIdentity.Fullname;

    /// <summary>
    /// For example, name "Sat1", host "srv01" and port 8080 give "Sat1 (srv01:8080)".
    /// </summary>
    protected static string SatDisplayName(SMSatelliteInfoBase a_satInfo) => $"{a_satInfo.SatelliteName} ({a_satInfo.SatelliteHost}:{a_satInfo.SatellitePort})";

    private static string SatelliteContainerName() => $"{ResX.Ids_ConfigurationDisplayName} > {ResX.Ids_DisplayNameCTIContainer} > {ResX.Ids_SatelliteContainerDisplayName}";

    private static bool IsSuperAdmin() => Administrator.HasRoleSuperadmin;
    #endregion
  }
}
