/*
 * Runs a connection test for a PBX configuration that is being edited and reports the outcome to
 * the visualization layer. Execute builds a serial from the edited parameters, either a new one or
 * an existing one overlaid with the edited extended settings. It adds the retry count, runs the
 * test through the telephony configuration manager and rebuilds a param object from the tested
 * serial. That object is wrapped in a CFGConnectivityCheckResult and returned as a warning, error
 * or ok result. Any exception becomes an error result that carries the exception message.
 */
using System;
using CALBEREL.Atlas.ExtensionMethods.Data;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Visualization.Config;
using CALBEREL.Atlas.Visualization.Config.Telephony;
using CALBEREL.Atlas.Config.Base;

namespace CALBEREL.Atlas.Config.Telephony
{
  /// <summary>
  /// ActionPBXConnectivityCheck
  /// </summary>
  [ATVisualActionType(ActionType = ATVisualActionTypes.EDIT, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Authorized)]
  internal class ActionPBXConnectivityCheck : Visualisation.ActionPBXSerialization
  {
    public override string ActionID => "PBX.ActionConnectivity";

    public override string DisplayName => ResX.Ids_ActionConnectivityCheck;

    public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
    {
      (bool isSuccess, string resultmsg) result = (false, string.Empty);
      // Created before the try so the catch path can still return it; if the failure comes before
      // the param is assigned, it carries only the message.
      CFGConnectivityCheckResult connectivityResult = new CFGConnectivityCheckResult();

      try
      {
        // configuration to be tested
        var pbxParam = (CFGPBXParam) a_param;

        System.Data.DataTable dataTableParameters = pbxParam.ExtendedSettings.Tables["ExtendedSettings"];

        // a new PBX gets a generated serial, an existing one is filled with the edited settings
        var testSerial = pbxParam.Guid.IsEmptyGuid
          ? GenerateATTPBXObjectSerial(pbxParam)
          : FillATTPBXObjectSerial(a_objectID, pbxParam, (vc) =>
          {
            // Rows marked deleted are skipped. Column 4 gives the setting key and column 5 its
            // value.
            foreach (System.Data.DataRow row in dataTableParameters.Rows.Undeleted())
            {
              vc[row[4].ToString()] = row[5].ToString();
            }
          });

        // Set after either branch builds the serial, so new and existing PBXs both get the edited
        // retry count.
        testSerial.VarConfig["AuthenticationRetryCount"] = pbxParam.AuthenticationRetryCount.ToString();

        // Result blocks until the test finishes; a faulted task throws here and ends in the catch
        // below.
        var connectionResult = ConfigVisTelephonyServices.GetTelephonyConfigManager().PBXManager.ExecuteConnectionTestAsync(testSerial, pbxParam.ForceAuthentication).Result;
        var message = connectionResult.Message ?? string.Empty;
        // The returned param is rebuilt from the serial that was tested, not taken from the
        // incoming edit object.
        pbxParam = ParamObjectFactory.CreatePBXParam(testSerial);

        connectivityResult.CfgPbxParam = pbxParam;
        connectivityResult.Message = message;

        // A warning returns at once with the message unchanged, so the message assignment after
        // the try is skipped.
        if (connectionResult.result == ATTPBXConnectionTestResult.WARNING)
        {
          return new ATVisualActionResultWarning(connectivityResult);
        }
        else if (connectionResult.result == ATTPBXConnectionTestResult.ERROR && connectionResult.testedEndpoint != null)
        {
          // The separator is added only when text exists: an empty message becomes just the
          // endpoint result, while "Timeout" becomes "Timeout<br><br>" followed by the endpoint
          // result.
          if (!string.IsNullOrEmpty(message))
          {
            message += "<br><br>";
          }
          message += connectionResult.testedEndpoint.GetResultString();
        }

        // Only SUCCESS counts as success; ERROR without an endpoint, and any other outcome, gives
        // an error result.
        result = (connectionResult.result == ATTPBXConnectionTestResult.SUCCESS, message);
      }
      catch (Exception ex)
      {
        result = (false, ex.Message);
      }

      // Replaces the message set earlier, so the appended endpoint text or the exception message
      // is what gets returned.
      connectivityResult.Message = result.resultmsg;

      if (result.isSuccess == false)
      {
        return new ATVisualActionResultError(connectivityResult);
      }

      return new ATVisualActionResultOk(connectivityResult);
    }

    public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
    {
      return new ATVisualActionInfo(this.ActionID, this.DisplayName);
    }

    /// <summary>
    /// Create new ParamObject
    /// </summary>
    /// <param name="a_containerID">Kontainer-ID</param>
    /// <param name="a_objectID">Objekt-ID</param>
    /// <returns>null, there is no parameter defined</returns>
    public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
    {
      return null;
    }
  }
}
