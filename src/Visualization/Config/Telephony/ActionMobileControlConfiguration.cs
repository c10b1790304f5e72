/*
 * Exposes MXP configuration operations as five hidden, globally authorized visual actions, each
 * with a fixed ActionID string. Three of them (clear, reset clients, activate) differ only in ID
 * and action type, and they pass their parameter to the inherited ExecuteAction of
 * ActionMobileControlConfigurationBase. The other two do their work inline. One asks the MXP
 * settings manager for the certificate server version, optionally through the proxy values in the
 * parameter. The other probes an edge server at a given host and port. Both write their findings
 * into the parameter they received and return it in an Ok result, or turn an exception into an
 * error result.
 */
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.Telephony.Config;
using CALBEREL.Atlas.Telephony.Config.MXP;
using System;
using CALBEREL.Atlas.Visualization;
using C = CALBEREL.Atlas.Telephony;
using D = CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    #region ActionMobileControlConfigurationClearMXP

    /// <summary>
    /// Clear action for the MXP configuration, registered as an object edit action on the container
    /// with logging off. Its empty display name goes with GetActionInfo marking it Hidden.
    /// </summary>
    [ATVisualActionLoggingAttribute(LoggingEnabled = false)]
    [ATVisualActionTypeAttribute(ActionType = ATVisualActionTypes.ObjectEditAction, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Global, IsContainerAction = true)]
    internal class ActionMobileControlConfigurationClearMXP : ActionMobileControlConfigurationBase
    {
        internal ActionMobileControlConfigurationClearMXP()
        {
        }

        override public string ActionID
        {
            get
            {
                return "MobileControlConfiguration.ActionIDClearMXP";
            }
        }

        override public string DisplayName
        {
            get
            {
                return string.Empty;
            }
        }

        override public IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            // The parameter is cast with as, so a parameter of any other type reaches
            // ExecuteAction as null instead of throwing here. Both the work and the result come
            // from the base class.
            return ExecuteAction(a_param as CFGMobileControlConfigurationActionParam);
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, Object a_objectInfo)
        {
            // Sets Hidden on every call, whatever object is passed. Every action in this file
            // follows the same pattern.
            ATVisualActionInfo info = new ATVisualActionInfo(ActionID, DisplayName);
            info.AddProperty("Hidden", true);
            return info;
        }

        override public IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            // No parameter is offered here, so Execute works only with the
            // CFGMobileControlConfigurationActionParam the caller passes in.
            return null;
        }
 }
    #endregion

    #region ActionMobileControlConfigurationGetCertServerVersion

    /// <summary>
    /// Display action that fills CertServerVersion on the caller's parameter. It derives directly
    /// from ATVisualAction, so it does not go through the base ExecuteAction that the neighbouring
    /// MXP actions use.
    /// </summary>
    [ATVisualActionLoggingAttribute(LoggingEnabled = false)]
    [ATVisualActionTypeAttribute(ActionType = ATVisualActionTypes.ObjectDisplayAction, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Global, IsContainerAction = true)]
    internal class ActionMobileControlConfigurationGetCertServerVersion : ATVisualAction
    {
        internal ActionMobileControlConfigurationGetCertServerVersion()
        {
        }

        override public string ActionID
        {
            get
            {
                return "MobileControlConfiguration.ActionIDGetCertServerVersion";
            }
        }

        override public string DisplayName
        {
            get
            {
                return string.Empty;
            }
        }

        override public IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            // If a_param is not a CFGMobileControlConfigurationActionParam, p is null. The first
            // access to p.WebProxySettings then throws inside the try, and the general catch
            // returns that as an error result.
            CFGMobileControlConfigurationActionParam p = a_param as CFGMobileControlConfigurationActionParam;

            try
            {
                D.IATTConfigManager atConfig = ConfigVisTelephonyServices.GetTelephonyConfigManager();
                D.MXP.IATTMXPSettingsManager manager = atConfig.MXPSettingsManager;
                // With OverrideGeneralSettings set, the parameter's proxy host, port and
                // authentication values are passed to the manager. Otherwise the shorter overload
                // is called with only the leading true.
                if (p.WebProxySettings.OverrideGeneralSettings)
                {
                    // The version is stored as its ToString text, so CertServerVersion holds a
                    // string whichever branch runs.
                    p.CertServerVersion = manager.GetCertServerVersion(true,p.WebProxySettings.Host, p.WebProxySettings.Port, p.WebProxySettings.AuthenticationEnabled, p.WebProxySettings.AuthenticationMode, p.WebProxySettings.AuthenticationUsername, p.WebProxySettings.AuthenticationPassword).ToString();
                }
                else
                {
                    p.CertServerVersion = manager.GetCertServerVersion(true).ToString();
                }
            }
            catch (ATSecurityException ex)
            {
                // Security failures report the text from GetExceptionMessage, while every other
                // exception reports its raw Message. This catch has to stay ahead of the general
                // one.
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.GetExceptionMessage()));
            }
            catch (Exception ex)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
            }

            // Success returns the same parameter object, now carrying the version text.
            return new ATVisualActionResultOk(p);
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, Object a_objectInfo)
        {
            ATVisualActionInfo info = new ATVisualActionInfo(ActionID, DisplayName);
            info.AddProperty("Hidden", true);
            return info;
        }

        override public IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            return null;
        }
    }
    #endregion

    #region ActionMobileControlConfigurationResetMXPClients

    /// <summary>
    /// Resets MXP clients through the inherited ExecuteAction. It is registered as a container
    /// action and is hidden like the clear action.
    /// </summary>
    [ATVisualActionLoggingAttribute(LoggingEnabled = false)]
    [ATVisualActionTypeAttribute(ActionType = ATVisualActionTypes.ContainerAction, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Global, IsContainerAction = true)]
    internal class ActionMobileControlConfigurationResetMXPClients : ActionMobileControlConfigurationBase
    {
        internal ActionMobileControlConfigurationResetMXPClients()
        {
        }

        override public string ActionID
        {
            get
            {
                return "MobileControlConfiguration.ActionIDResetMXPClients";
            }
        }

        override public string DisplayName
        {
            get
            {
                return string.Empty;
            }
        }

        override public IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            return ExecuteAction(a_param as CFGMobileControlConfigurationActionParam);
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, Object a_objectInfo)
        {
            ATVisualActionInfo info = new ATVisualActionInfo(ActionID, DisplayName);
            info.AddProperty("Hidden", true);
            return info;
        }

        override public IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            return null;
        }
    }
    #endregion

    #region ActionMobileControlConfigurationActivateMXP

    /// <summary>
    /// Activates MXP through the inherited ExecuteAction and is registered as an activation action.
    /// Only the ActionID and the action type set it apart from the clear and reset actions.
    /// </summary>
    [ATVisualActionLoggingAttribute(LoggingEnabled = false)]
    [ATVisualActionTypeAttribute(ActionType = ATVisualActionTypes.ActivationAction, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Global, IsContainerAction = true)]
    internal class ActionMobileControlConfigurationActivateMXP : ActionMobileControlConfigurationBase
    {
        internal ActionMobileControlConfigurationActivateMXP()
        {
        }

        override public string ActionID
        {
            get
            {
                return "MobileControlConfiguration.ActionIDActivateMXP";
            }
        }

        override public string DisplayName
        {
            get
            {
                return string.Empty;
            }
        }

        override public IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            return ExecuteAction(a_param as CFGMobileControlConfigurationActionParam);
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, Object a_objectInfo)
        {
            ATVisualActionInfo info = new ATVisualActionInfo(ActionID, DisplayName);
            info.AddProperty("Hidden", true);
            return info;
        }

        override public IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            return null;
        }
    }
    #endregion

    #region ActionPBXMXPCheckProxy

    /// <summary>
    /// Touch action that checks whether an MXP PBX edge server answers at the host and port held in
    /// CFGPBXMXPCheckProxyParam. Unlike the configuration actions above, it is not marked as a
    /// container action.
    /// </summary>
    [ATVisualActionLoggingAttribute(LoggingEnabled = false)]
    [ATVisualActionTypeAttribute(ActionType = ATVisualActionTypes.Touch, ActionAuthorizationLevel = ATVisualActionAuthorizationLevels.Global)]
    internal class ActionPBXMXPCheckProxy : ATVisualAction
    {
        internal ActionPBXMXPCheckProxy()
        {
        }
      
        public override string ActionID
        {
            get
            {
                return "PBX.ActionIdMXPPBXCheckProxy";
            }
        }

        public override string DisplayName
        {
            get
            {
                return String.Empty;
            }
        }

        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            try
            {
                // This is a direct cast, so a parameter of another type throws
                // InvalidCastException, which the general catch returns as an error result.
                CFGPBXMXPCheckProxyParam param = (CFGPBXMXPCheckProxyParam)a_param;
              
                D.IATTEdgeServerService server = null;
                // When no edge server service is available, nothing is checked. The parameter goes
                // back unchanged in an Ok result, with its error and warning fields as the caller
                // set them.
                if ((server = CALBEREL.Atlas.Config.Base.Server.EdgeServerService) != null)
                {
                    C.ATTEdgeServerInfo info = null;
                    // IsError, IsWarning and the PBX assembly version are copied onto the
                    // parameter only when info is non-null. A null info also leaves the parameter
                    // untouched.
                    if ((info = server.CheckConnectionAndGetInfos(param.HostIPAddress, param.Port)) != null)
                    {
                        param.IsError = info.IsError;
                        param.IsWarning = info.IsWarning;
                        param.MXPPbxAssemblyVersion = info.MXPPbxAssemblyVersion;
                    }
                }
              
                // Ok is returned even when the edge server reports an error, so callers must read
                // IsError and IsWarning on the returned parameter to learn the outcome.
                return new ATVisualActionResultOk(param);
            }
            catch (ATSecurityException ex)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.GetExceptionMessage()));
            }
            catch (Exception ex)
            {
                return new ATVisualActionResultError(new ATVisualParamObjectError(ex.Message));
            }
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, Object a_objectInfo)
        {
            ATVisualActionInfo info = new ATVisualActionInfo(ActionID, DisplayName);
            info.AddProperty("Hidden", true);
            return info;
        }

        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            return null;
        }
    }
    #endregion
}
