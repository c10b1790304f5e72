/*
 * Backs the network settings editor by loading the configured STUN and TURN servers into one
 * change-tracked parameter object. On Execute it either runs a one-off operation chosen by the
 * object's ActionType or writes back every server the user changed. Saving converts each changed
 * server into a stored setting, rebuilding the URI from host and port. Its row status then picks
 * create, modify or delete on the STUN/TURN settings manager. The NAT type test and the external
 * IP lookup both locate the XPCC PBX through the telephony config manager and call server-side
 * services. They report results by filling fields of the same parameter object that is returned.
 */
using System;
using System.Linq;
using System.Net;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.StunTurn;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Visualization.Config;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [ATVisualActionType(ActionType = ATVisualActionTypes.Edit, ActionAuthorizationLevel = default(ATVisualActionAuthorizationLevels), IsContainerAction = true)]
    internal class ActionNetworkSettings : ATVisualAction
    {
        internal ActionNetworkSettings()
        {
        }

        /// <summary>
        /// Port that GetExternalXccIp treats as implied and leaves out of the server string; it is
        /// read from a parsed stun URI's default port and falls back to 3478 if that string cannot
        /// be parsed.
        /// </summary>
        private static int DefaultStunPort
        {
            get
            {
                if (!ATUri.TryParse("stun:turn.sample.example", ATUri.UriKind.StunUri, out ATUri stun))
                    return 3478;

                return stun.DefaultPort;
            }
        }

        public override string ActionID
        {
            get
            {
                return "Network.Settings.ActionNetworkSettings ";
            }
        }

        public override string DisplayName
        {
            get
            {
                return string.Empty;
            }
        }

        public override IATVisualActionResult Execute(
          string a_containerID,
          string a_objectID,
          IATVisualParamObject a_param)
        {
            try
            {
                CFGNetworkSettings networkSettings = a_param as CFGNetworkSettings;
                if (networkSettings == null)
                    return new ATVisualActionResultError(new ATVisualParamObjectError(ResX.Ids_ErrActionWrongObjectType));
                // The action type selects one operation per call. A NAT test or IP lookup returns
                // the filled parameter object. The two public-IP types return success without
                // doing anything here. Every other type falls through to saving servers.
                if (networkSettings.ActionType == NetworkSettingsActionType.NatTypeTest)
                {
                    this.ExecuteNatTypeTest(networkSettings);
                    return new ATVisualActionResultOk(networkSettings);
                }
                if (networkSettings.ActionType == NetworkSettingsActionType.GetExternalXccIP)
                    return this.GetExternalXccIp(networkSettings);
                if (networkSettings.ActionType == NetworkSettingsActionType.SetXccPublicIp || networkSettings.ActionType == NetworkSettingsActionType.GetXccPublicIp)
                    return new ATVisualActionResultOk();
                // Only servers flagged by the change listener are saved, STUN before TURN. The
                // first failure skips the rest, while servers already saved stay saved, since the
                // exception ends up in the catch blocks below.
                foreach (CFGStunTurnServer server in networkSettings.StunServers.Where<CFGStunTurnServer>(x => x.HasChanged()))
                    this.SaveStunTurnServer(server);
                foreach (CFGStunTurnServer server in networkSettings.TurnServers.Where<CFGStunTurnServer>(x => x.HasChanged()))
                    this.SaveStunTurnServer(server);
            }
            catch (ATSecurityException ex)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.GetExceptionMessage()));
            }
            catch (Exception ex)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
            }
            return new ATVisualActionResultOk();
        }

        /// <summary>
        /// Row status decides the store operation: NotInService means a new entry, Active an
        /// existing one, Destroy a removal; any other status is skipped without error.
        /// </summary>
        private void SaveStunTurnServer(CFGStunTurnServer a_cfgStunTurnServer)
        {
            switch (a_cfgStunTurnServer.RowStatus)
            {
                case RowStatus.NotInService:
                    this.AddStunTurnServer(a_cfgStunTurnServer);
                    break;
                case RowStatus.Active:
                    this.ModifyStunTurnServer(a_cfgStunTurnServer);
                    break;
                case RowStatus.Destroy:
                    this.DeleteStunTurnServer(a_cfgStunTurnServer.Guid);
                    break;
            }
        }

        private void AddStunTurnServer(CFGStunTurnServer a_server)
        {
            ATStunTurnSettingSerial atSettings = this.ConvertToAtStunTurnSettingSerial(a_server);
            ATGuid serverGuid = ATStunTurnSettingsManager.Instance.Create(atSettings);
        }

        private void ModifyStunTurnServer(CFGStunTurnServer a_server)
        {
            ATStunTurnSettingSerial atSettings = this.ConvertToAtStunTurnSettingSerial(a_server);
            ATStunTurnSettingsManager.Instance.Modify(atSettings);
        }

        /// <summary>
        /// An empty GUID is rejected before calling the manager, and a false result from Delete is
        /// turned into an exception so Execute reports an error.
        /// </summary>
        private void DeleteStunTurnServer(ATGuid a_serverGuid)
        {
            if (a_serverGuid.IsEmptyGuid)
                throw new Exception(ResX.Ids_ErrorObjectID);
            if (!ATStunTurnSettingsManager.Instance.Delete(a_serverGuid))
                throw new Exception(ResX.Ids_ErrActionWrongObjectType);
        }

        /// <summary>
        /// Builds the stored setting from the editing form, keeping the form's GUID so Modify and
        /// Delete address the same entry. Name, enabled flag, description and credentials are
        /// copied first, then the provider type decides the rest. STUN and TURN rebuild a URI, Itcc
        /// and B6 overwrite the credentials with their provider fields, and NexSpeed keeps only the
        /// generic fields. Any other type throws ArgumentOutOfRangeException, which Execute returns
        /// as an error message.
        /// </summary>
        private ATStunTurnSettingSerial ConvertToAtStunTurnSettingSerial(
          CFGStunTurnServer a_cfgStunTurnServer)
        {
            if (a_cfgStunTurnServer == null)
                throw new Exception(ResX.Ids_ErrActionWrongObjectType);
            ATStunTurnSettingSerial atSettings = new ATStunTurnSettingSerial(a_cfgStunTurnServer.ProviderType.StunTurnType, new ATGuid?(a_cfgStunTurnServer.Guid))
            {
                Name = a_cfgStunTurnServer.Name,
                Enabled = a_cfgStunTurnServer.IsActive,
                Description = a_cfgStunTurnServer.Remarks,
                Password = a_cfgStunTurnServer.Password,
                UserName = a_cfgStunTurnServer.UserName
            };
            switch (a_cfgStunTurnServer.ProviderType.StunTurnType)
            {
                case StunTurnType.Stun:
                    // Host and port are first joined as they stand, so a host that already carries
                    // a scheme, such as the "stuns:h" form produced by GetParameter, can pass
                    // (with port 5349 it becomes "stuns:h:5349"). A value without an accepted
                    // scheme gets the plain stun scheme prefixed on the second attempt.
                    Tuple<bool, ATUri> stunUri = ATUri.TryParse(string.Format("{0}:{1}", a_cfgStunTurnServer.Uri, a_cfgStunTurnServer.Port), false, new ATUri.UriKind[2]
                    {
             ATUri.UriKind.StunUri,
             ATUri.UriKind.StunsUri
                    });
                    if (!stunUri.Item1)
                        stunUri = ATUri.TryParse(string.Format("stun:{0}:{1}", a_cfgStunTurnServer.Uri, a_cfgStunTurnServer.Port), false, new ATUri.UriKind[1]
                        {
               ATUri.UriKind.StunUri
                        });
                    // If neither form parses, the server cannot be stored and saving stops with an
                    // error.
                    if (!stunUri.Item1)
                        throw new Exception(ResX.Ids_ErrActionWrongObjectType);
                    atSettings.Uri = stunUri.Item2.Uri;
                    return atSettings;
                case StunTurnType.Turn:
                    Tuple<bool, ATUri> turnUri = ATUri.TryParse(string.Format("{0}:{1}", a_cfgStunTurnServer.Uri, a_cfgStunTurnServer.Port), false, new ATUri.UriKind[2]
                    {
             ATUri.UriKind.TurnUri,
             ATUri.UriKind.TurnsUri
                    });
                    // Like STUN, a bare TURN host falls back to the plain "turn:" scheme.
                    if (!turnUri.Item1)
                        turnUri = ATUri.TryParse(string.Format("turn:{0}:{1}", a_cfgStunTurnServer.Uri, a_cfgStunTurnServer.Port), false, new ATUri.UriKind[1]
                        {
               ATUri.UriKind.TurnUri
                        });
                    if (!turnUri.Item1)
                        throw new Exception(ResX.Ids_ErrActionWrongObjectType);
                    atSettings.Uri = turnUri.Item2.Uri;
                    return atSettings;
                case StunTurnType.Itcc:
                    // Itcc keeps its identity and token in the user name and password fields and
                    // its channel as a named extra setting; GetParameter reads the same fields
                    // back.
                    atSettings.UserName = a_cfgStunTurnServer.Ident;
                    atSettings.Password = a_cfgStunTurnServer.SecretToken;
                    atSettings.SetSetting("channel", a_cfgStunTurnServer.Channel);
                    return atSettings;
                case StunTurnType.B6:
                    atSettings.UserName = a_cfgStunTurnServer.Bit6Id;
                    atSettings.Password = a_cfgStunTurnServer.SecretToken;
                    return atSettings;
                case StunTurnType.NexSpeed:
                    return atSettings;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override ATVisualActionInfo GetActionInfo(
          string a_objectID,
          string a_objectType,
          object a_objectInfo)
        {
            return new ATVisualActionInfo(this.ActionID, this.DisplayName);
        }

        /// <summary>
        /// Builds the editing object from the settings manager's STUN and TURN entries together
        /// with their current state. Each stored URI is split back into the separate Uri and Port
        /// fields that ConvertToAtStunTurnSettingSerial joins again. The change listener is
        /// attached only after both lists are filled.
        /// </summary>
        public override IATVisualParamObject GetParameter(string a_containerId, string a_objectI)
        {
            CFGNetworkSettings visualParamObject = new CFGNetworkSettings();
            var stunSettings = ATStunTurnSettingsManager.Instance.GetSettings(new ATStunTurnType?(ATStunTurnType.Stun), false);
            var turnSettings = ATStunTurnSettingsManager.Instance.GetSettings(new ATStunTurnType?(ATStunTurnType.Turn), false);
            foreach (var stunSetting in stunSettings)
            {
                var (atStunTurnSettingSerial, atStunTurnState) = stunSetting;
                // When ToStunTurnUri gives null, Uri stays null and Port becomes 0. A stuns URI
                // keeps its scheme in the Uri field so saving it again keeps the secure scheme,
                // while a plain stun URI shows only the host.
                var atUri = atStunTurnSettingSerial.ToStunTurnUri();
                visualParamObject.StunServers.Add(new CFGStunTurnServer(atStunTurnSettingSerial.Guid, atStunTurnSettingSerial.Type)
                {
                    Remarks = atStunTurnSettingSerial.Description,
                    ServerStatus = atStunTurnState,
                    StatusDescription = GetStatusDescription(atStunTurnState),
                    IsActive = atStunTurnSettingSerial.Enabled,
                    Name = atStunTurnSettingSerial.Name,
                    UserName = atStunTurnSettingSerial.UserName,
                    Password = atStunTurnSettingSerial.Password,
                    Uri = atUri?.SchemeKind == ATUri.UriKind.StunsUri ? $"stuns:{atUri?.Host}" : atUri?.Host,
                    Port = atUri?.Port ?? 0
                });
            }
            foreach (var turnSetting in turnSettings)
            {
                var (atStunTurnSettingSerial, atStunTurnState) = turnSetting;
                var obj = new CFGStunTurnServer(atStunTurnSettingSerial.Guid, atStunTurnSettingSerial.Type)
                {
                    Remarks = atStunTurnSettingSerial.Description,
                    ServerStatus = atStunTurnState,
                    StatusDescription = GetStatusDescription(atStunTurnState),
                    IsActive = atStunTurnSettingSerial.Enabled,
                    Name = atStunTurnSettingSerial.Name,
                    UserName = atStunTurnSettingSerial.UserName,
                    Password = atStunTurnSettingSerial.Password
                };
                var atConvergenceCallsTurnServer = obj;
                // Provider entries in the TURN list are mapped back to their own form fields. Itcc
                // gets identity, token, channel (empty when unset) and a URI from the first item
                // of its provider API entry. B6 gets its id and token, and a plain Turn entry has
                // its URI split into host and port as for STUN.
                if (atStunTurnSettingSerial.Type == ATStunTurnType.Itcc)
                {
                    atConvergenceCallsTurnServer.Ident = atStunTurnSettingSerial.UserName;
                    atConvergenceCallsTurnServer.SecretToken = atStunTurnSettingSerial.Password;
                    atConvergenceCallsTurnServer.Channel = atStunTurnSettingSerial.GetSetting("channel", null) ?? string.Empty;
                    atConvergenceCallsTurnServer.Uri = ATStunTurnSettingSerial.ProviderApis[ATStunTurnType.Itcc].Item1;
                }
                else if (atStunTurnSettingSerial.Type == ATStunTurnType.B6)
                {
                    atConvergenceCallsTurnServer.Bit6Id = atStunTurnSettingSerial.UserName;
                    atConvergenceCallsTurnServer.SecretToken = atStunTurnSettingSerial.Password;
                }
                else
                {
                    // Other types, or a Turn URI that does not parse, leave Uri and Port unset.
                    if (atStunTurnSettingSerial.Type == ATStunTurnType.Turn && ATUri.TryParse(atStunTurnSettingSerial.Uri, out var atUri))
                    {
                        atConvergenceCallsTurnServer.Uri = atUri?.SchemeKind == ATUri.UriKind.TurnsUri ? $"turns:{atUri?.Host}" : atUri?.Host;
                        atConvergenceCallsTurnServer.Port = atUri?.Port ?? 0;
                    }
                }
                visualParamObject.TurnServers.Add(atConvergenceCallsTurnServer);
            }
            visualParamObject.AddChangeListener();
            return visualParamObject;
        }

        /// <summary>
        /// The four listed states map to their enum names; any other value gives an empty
        /// description.
        /// </summary>
        private string GetStatusDescription(ATStunTurnState a_state)
        {
            switch (a_state)
            {
                case ATStunTurnState.Running:
                    return a_state.ToString();
                case ATStunTurnState.Ready:
                    return a_state.ToString();
                case ATStunTurnState.Failed:
                    return a_state.ToString();
                case ATStunTurnState.Unknown:
                    return a_state.ToString();
                default:
                    return string.Empty;
            }
        }

        private ATGuid GetXccGuid()
        {
            CFGPBXParam xccParam = GetXCCParam();

            return xccParam?.Guid ?? ATGuid.Empty;
        }

        private ATGuid GetSatelliteGuidFromXcc()
        {
            CFGPBXParam xccParam = GetXCCParam();

            return xccParam?.SatelliteGuid ?? ATGuid.Empty;
        }

        /// <summary>
        /// Only the first PBX of type XPCC is used; with none configured the result is null, which
        /// the two callers above turn into ATGuid.Empty.
        /// </summary>
        private CFGPBXParam GetXCCParam()
        {
            IATTConfigManager telephonyConfigManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
            IATTPBXManager pbxManager = telephonyConfigManager.PBXManager;
            foreach (ATTPBXObjectSerial atPbxObjectSerial in pbxManager.Query(ATTPBXQueryParam.ByType, ATTPBXType.XPCC.ToString()))
                return ParamObjectFactory.CreatePBXParam(atPbxObjectSerial);
            return null;
        }

        /// <summary>
        /// The result starts as Unknown and stays so when no connection to the module service is
        /// made. Any exception, including one from the XPCC lookup, is recorded as Error instead of
        /// reaching Execute. The satellite GUID is ATGuid.Empty if no XPCC exists.
        /// </summary>
        private void ExecuteNatTypeTest(CFGNetworkSettings param)
        {
            param.NatTypeTestResult = NatTypeTestResult.Unknown;
            try
            {
                ATGuid satelliteGuidFromXcc = this.GetSatelliteGuidFromXcc();
                using (ATContractWrapper<IATTModuleService> atContractWrapper = ATContractWrapper<IATTModuleService>.Create(ATObjectFactory.Instance.ServerObjects))
                {
                    if (atContractWrapper.IsConnected)
                        param.NatTypeTestResult = atContractWrapper.Interface.ExecuteNatTypeTest(param.NatTypeTestStunServerUrl, param.NatTypeTestStunServerPort, satelliteGuidFromXcc);
                }
            }
            catch (Exception)
            {
                param.NatTypeTestResult = NatTypeTestResult.Error;
            }
        }

        private IATVisualActionResult GetExternalXccIp(CFGNetworkSettings param)
        {
            // The port is appended only when it differs from DefaultStunPort; e.g. with a default
            // of 3478, server "stun.h" on port 3478 gives "stun.h", on port 19302 "stun.h:19302".
            string stunServer = param.NatTypeTestStunServerUrl + (param.NatTypeTestStunServerPort == ActionNetworkSettings.DefaultStunPort ? string.Empty : ":" + param.NatTypeTestStunServerPort);
            try
            {
                ATTAdminObjectState objectState;
                IPAddress ipAddress;
                // Requests the XPCC's external IP through the given STUN server string with a 20
                // second timeout; only a Success state fills ExternalXccIP with the returned
                // address.
                if (new ATTAdmin(ATObjectFactory.Instance.ServerObjects).XccGetExternalIP(this.GetXccGuid(), ATTAdminAction.None, TimeSpan.FromSeconds(20.0), stunServer, out objectState, out ipAddress) == ATTAdminActionState.Success)
                {
                    param.ExternalXccIP = ipAddress;
                    return new ATVisualActionResultOk(param);
                }
                // On a non-success state the object state may be null, so the log text falls back
                // to "NULL"; the caller gets IPAddress.None and an empty ActionResult.
                string a_text = "Could not get external XCC IP-Adress by STUN Server " + stunServer + ". State: " + (objectState?.StateDescription ?? "NULL");
                LogConfig.Generic.LOG_ERROR(ATLogEventType.DebugError, "ActionNetworkSettings.Execute.GetExternalXccIp", a_text);
                param.ExternalXccIP = IPAddress.None;
                param.ActionResult = string.Empty;
                return new ATVisualActionResultError(param);
            }
            catch (Exception ex)
            {
                // An exception puts the full text, including the exception's details, into
                // ActionResult as well as the log, so the caller sees it alongside IPAddress.None.
                string errorText = string.Format("Exception occured while getting external XCC IP-Adress from STUN server {0}." + "\r\nMessage: {1}" + "\r\n\r\nDetails: {2}", stunServer, ex.Message, ex);
                LogConfig.Generic.LOG_ERROR(ATLogEventType.DebugError, "ActionNetworkSettings.Execute.GetExternalXccIp", errorText);
                param.ExternalXccIP = IPAddress.None;
                param.ActionResult = errorText;
                return new ATVisualActionResultError(param);
            }
        }
    }
}
