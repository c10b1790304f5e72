/*
 * Maps a CFGPBXParam onto an ATTPBXObjectSerial. GenerateATTPBXObjectSerial starts from
 * pbxMg.GetNew(), seeds VarConfig from the ExtendedSettings table and builds line entries from the
 * LineParameters tables. FillATTPBXObjectSerial instead loads an existing PBX by the param's Guid
 * and replaces its VarConfig with a dictionary the caller fills. Both switch on
 * PBXTypeToPBXConfig, wrap the object in a typed ATTConfigPBX view, set its properties and call
 * Detach. FreeSwitch cases share helpers that pick local or satellite hosting from the satellite
 * GUID, resolve host and port, and apply default XCC settings built in the constructor.
 */
namespace CALBEREL.Atlas.Config.Telephony.Visualisation
{
    using CALBEREL.Atlas;
    using CALBEREL.Atlas.ExtensionMethods.Data;
    using CALBEREL.Atlas.Visualization;
    using CALBEREL.Atlas.Visualization.Config.Telephony;
    using CALBEREL.Atlas.Telephony.Config;
    using CALBEREL.Atlas.Config;
    using CALBEREL.Atlas.Loader;
    using CALBEREL.Atlas.Satellite;
    using CALBEREL.Atlas.Config.Base;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Net;
    using System.Text;

    /// <summary>
    /// Abstract base holding the PBX mapping for its derived visual actions; each instance carries
    /// its own default XCC setting sets and a lazily loaded satellite manager.
    /// </summary>
    internal abstract class ActionPBXSerialization : ATVisualAction
    {
        /// <summary>
        /// Loaded on first use by the SatelliteManager property and reused afterwards; it stays
        /// null while the loader yields nothing of type ISatelliteManager.
        /// </summary>
        private ISatelliteManager m_satelliteManager;
        /// <summary>
        /// Defaults written into the FreeSwitch VarConfig when a PBX moves from a satellite to
        /// local hosting; only the keys listed here are overwritten or added, and all other keys
        /// stay.
        /// </summary>
        private readonly IReadOnlyDictionary<string, string> m_xccDefaultSettingsRunningOnWindows;
        /// <summary>
        /// Defaults written when a PBX moves from local hosting to a satellite. The ACL value is
        /// computed once in the constructor from the host's addresses at that moment, so address
        /// changes after construction are not reflected.
        /// </summary>
        private readonly IReadOnlyDictionary<string, string> m_xccDefaultSettingsRunningInLinuxSatellite;
        /// <summary>
        /// Lock object that serializes the lazy load of m_satelliteManager.
        /// </summary>
        private readonly object m_sync = new object();

        protected ActionPBXSerialization()
            : base()
        {
            m_xccDefaultSettingsRunningOnWindows = new Dictionary<string, string>()
            {
                {XccSettings.Os, "win" },
                {XccSettings.StartService, "true" },
                {XccSettings.EventSocketAcl,$"{IPAddress.Loopback}/32" },
            };
            // GetAllLocalIps runs here, so each construction resolves the host name through DNS,
            // and an exception from that lookup propagates out of the constructor.
            m_xccDefaultSettingsRunningInLinuxSatellite = new Dictionary<string, string>()
            {
                {XccSettings.Os, "linux" },
                {XccSettings.StartService, "false" },
                {XccSettings.EventSocketAcl, GetAllLocalIps() },
            };
        }

        private string GetAllLocalIps()
        {
            StringBuilder localIps = new StringBuilder();

            Dns.GetHostAddresses(Dns.GetHostName())
               .Where(ip => ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
               .ForEach(ipAddress => AddIp(localIps, () => ipAddress.ToString()));

            // Loopback is appended after the DNS entries in every case, whether or not DNS already
            // returned it.
            AddIp(localIps, () => IPAddress.Loopback.ToString());

            return localIps.ToString();
        }

        /// <summary>
        /// Appends one "ip/32" entry and puts "|" in front of it only when the builder already
        /// holds text, so the list never starts with a separator. The address comes through a
        /// delegate and is read only when it is appended.
        /// </summary>
        private void AddIp(StringBuilder a_allIps, Func<string> a_getIp)
        {
            if (a_allIps.Length > 0)
            {
                a_allIps.Append("|");
            }
            a_allIps.Append(a_getIp() + "/32");
        }

        /// <summary>
        /// Builds a new PBX object from a_param. VarConfig is cleared and refilled from the
        /// undeleted ExtendedSettings rows before any typed view is created and written, so the
        /// gateway key checks further down see those rows. Line settings are built last, from the
        /// LineSettings and LineParameters tables.
        /// </summary>
        public ATTPBXObjectSerial GenerateATTPBXObjectSerial(CFGPBXParam a_param)
        {
            CFGPBXParam param = a_param;
            IATTConfigManager telConfMg = ConfigVisTelephonyServices.GetTelephonyConfigManager();
            IATTPBXManager pbxMg = telConfMg.PBXManager;
            ATTPBXObjectSerial pbxSerial = pbxMg.GetNew();
            // Both ExtendedSettings and LineParameters are read from a table named
            // "ExtendedSettings", and line names come from LineSettings. A missing table gives
            // null here, and the failure shows up only when its rows are read.
            DataTable dtExtendedSettings = param.ExtendedSettings.Tables["ExtendedSettings"];
            DataTable dtLineParameters = param.LineParameters.Tables["ExtendedSettings"];
            DataTable dtLineSetting = param.LineParameters.Tables["LineSettings"];
            // Clearing first means VarConfig holds exactly the undeleted extended-settings rows,
            // whatever GetNew put there.
            pbxSerial.VarConfig.Clear();
            foreach (DataRow row in dtExtendedSettings.Rows.Undeleted())
            {
                // Column 4 is the setting name and column 5 its value; the line parameter rows and
                // the FreeSwitch host and port lookups use the same column layout.
                pbxSerial.VarConfig.Add(row[4].ToString(), row[5].ToString());
            }
            // Fields common to every PBX kind are set before the switch, because the PBX type
            // assigned here decides which case runs.
            pbxSerial.DialParamGuid = param.DialParam;
            pbxSerial.Enabled = !param.Inactive;
            pbxSerial.ModifyTimeStamp = param.ModifyTimeStamp;
            // LogMode and PbxType arrive as numbers and are cast straight to their enums.
            pbxSerial.LogMode = (ATTPBXLogMode)param.LogMode;
            pbxSerial.LogPath = param.LogPath;
            pbxSerial.Name = param.Name;
            pbxSerial.PBXType = (ATTPBXType)param.PbxType;
            // PBXTypeToPBXConfig groups PBX types into configuration kinds. Each case with a typed
            // view writes the kind's fields through that view over pbxSerial and ends with Detach,
            // while the kinds without a view write HostIPAddress and Port on pbxSerial itself.
            switch (pbxMg.PBXTypeToPBXConfig(pbxSerial.PBXType))
            {
                case ATTPBXConfig.FreeSwitch:
                    var varConfigFreeSwitch = new ATTConfigPBX.FreeSwitch(pbxSerial);
                    varConfigFreeSwitch.SatelliteID = param.SatelliteGuid;
                    varConfigFreeSwitch.RtpStartPort = param.FreeSwitchRtpStartPort;
                    varConfigFreeSwitch.RtpEndPort = param.FreeSwitchRtpEndPort;
                    varConfigFreeSwitch.EnableHolePunching = param.FreeSwitchEnableHolePunching;
                    varConfigFreeSwitch.XccLocalAclEntries = param.FreeSwitchLocalAclList;
                    varConfigFreeSwitch.XccWanAclEntries = param.FreeSwitchWanAclList;
                    varConfigFreeSwitch.NetworkTraceAdapter = param.FreeSwitchNetworkTraceAdapterList;
                    // An empty satellite GUID means FreeSwitch runs on this machine, and host and
                    // port come from the FreeSwitchHost and FreeSwitchPort extended settings,
                    // falling back to localhost and 8021. Otherwise the host is the satellite's
                    // host name and the port is 8021.
                    if (IsFreeSwitchRunningOnWindows(param.SatelliteGuid))
                    {
                        (varConfigFreeSwitch.HostIPAddress, varConfigFreeSwitch.Port) =
                            GetFreeSwitchIpAndPortForLocalOperation(dtExtendedSettings);
                        // FreeSwitchHostLocalOrLinuxBeforeSave records where the PBX was hosted
                        // before this save. On the local path, "satellite" means it moved to
                        // Windows, so the Windows XCC defaults overwrite the Linux ones. Without
                        // such a move the stored XCC values are left as they are.
                        if (WasXccHostChangedFromLinuxToWindows(a_param))
                        {
                            SetXccSettings(varConfigFreeSwitch.VarConfig, m_xccDefaultSettingsRunningOnWindows);
                        }
                    }
                    else
                    {
                        (varConfigFreeSwitch.HostIPAddress, varConfigFreeSwitch.Port)= GetFreeSwitchIpAndPortFromSatellite(param.SatelliteGuid);
                        // The reverse move, "local" before saving and a satellite now, applies the
                        // Linux defaults, including the ACL list of this machine's addresses.
                        if (WasXccHostChangedFromWindowsToLinux(a_param))
                        {
                            SetXccSettings(varConfigFreeSwitch.VarConfig, m_xccDefaultSettingsRunningInLinuxSatellite);
                        }
                    }
                    varConfigFreeSwitch.Detach();
                    break;
                case ATTPBXConfig.AlcateOXE:
                    var varConfigAlcateOXE = new ATTConfigPBX.AlcateOXE(pbxSerial);
                    varConfigAlcateOXE.HostIPAddress = param.AlcatelHost;
                    varConfigAlcateOXE.Port = param.AlcatelPort;
                    varConfigAlcateOXE.TerminalHost = param.AlcatelTerminalHost;
                    varConfigAlcateOXE.TerminalPort = param.AlcatelTerminalPort;
                    varConfigAlcateOXE.TerminalUser = param.AlcatelTerminalUser;
                    // The fifteen-asterisk string is the masked form of a password. When it comes
                    // back unchanged the password is not assigned, and the object keeps whatever
                    // password it already holds. Every password in both mapping methods is guarded
                    // by the same check, so a password typed as exactly fifteen asterisks is never
                    // stored.
                    if (!param.AlcatelTerminalPwd.Equals("***************"))
                        varConfigAlcateOXE.TerminalPwd = param.AlcatelTerminalPwd;
                    varConfigAlcateOXE.Detach();
                    break;
                case ATTPBXConfig.AvayaDMCC:
                    var varConfigAvayaDMCC = new ATTConfigPBX.AvayaDMCC(pbxSerial);
                    varConfigAvayaDMCC.HostIPAddress = param.AvayaHost;
                    varConfigAvayaDMCC.Port = param.AvayaPort;
                    varConfigAvayaDMCC.AvayaSwitchName = param.AvayaSwitchName;
                    varConfigAvayaDMCC.AvayaUser = param.AvayaUser;
                    if (!param.AvayaPwd.Equals("***************"))
                        varConfigAvayaDMCC.AvayaPwd = param.AvayaPwd;
                    varConfigAvayaDMCC.Detach();
                    break;
                case ATTPBXConfig.Broadsoft:
                    var varConfigBroadsoftDLAN = new ATTConfigPBX.BroadsoftDLAN(pbxSerial);
                    varConfigBroadsoftDLAN.User = param.TCPUserPwdUser;
                    if (!param.TCPUserPwdPwd.Equals("***************"))
                        varConfigBroadsoftDLAN.Pwd = param.TCPUserPwdPwd;
                    varConfigBroadsoftDLAN.Detach();
                    break;
                case ATTPBXConfig.Innovaphone:
                    var varConfigInnovaphone = new ATTConfigPBX.Innovaphone(pbxSerial);
                    varConfigInnovaphone.ConnectionType = param.ConnectionType;
                    varConfigInnovaphone.Domain = param.TCPUserPwdHost;
                    varConfigInnovaphone.Port = param.TCPUserPwdPort;
                    varConfigInnovaphone.User = param.TCPUserPwdUser;
                    if (!param.TCPUserPwdPwd.Equals("***************"))
                        varConfigInnovaphone.Pwd = param.TCPUserPwdPwd;
                    varConfigInnovaphone.Detach();
                    break;
                case ATTPBXConfig.Cisco:
                    var varConfigCisco = new ATTConfigPBX.Cisco(pbxSerial);
                    varConfigCisco.AXLHost = param.CiscoAXLHost;
                    varConfigCisco.AXLSSL = param.CiscoAXLSSL;
                    varConfigCisco.AXLUser = param.CiscoAXLUser;
                    if (!param.CiscoAXLPwd.Equals("***************"))
                        varConfigCisco.AXLPwd = param.CiscoAXLPwd;
                    // When the custom SIP local flag is set, only SIPLocalCustom is written and
                    // host and port are left untouched. Otherwise host and port are written, and a
                    // port of 0 is stored as an empty string rather than "0". The proxy block
                    // below follows the same rule.
                    if (param.CiscoIsSIPLocalCustom)
                    {
                        varConfigCisco.SIPLocalCustom = param.CiscoSIPLocalCustom;
                    }
                    else
                    {
                        varConfigCisco.SIPLocalHost = param.CiscoSIPLocalHost;
                        varConfigCisco.SIPLocalPort = param.CiscoSIPLocalPort.Equals(0) ? string.Empty : param.CiscoSIPLocalPort.ToString();
                    }
                    if (param.CiscoIsSIPProxyCustom)
                    {
                        varConfigCisco.SIPProxyCustom = param.CiscoSIPProxyCustom;
                    }
                    else
                    {
                        varConfigCisco.SIPProxyHost = param.CiscoSIPProxyHost;
                        varConfigCisco.SIPProxyPort = param.CiscoSIPProxyPort.Equals(0) ? string.Empty : param.CiscoSIPProxyPort.ToString();
                    }
                    varConfigCisco.Detach();
                    break;
                case ATTPBXConfig.FreeSwitchGateway:
                    var varConfigFreeSwitchGateway = new ATTConfigPBX.FreeSwitchGateway(pbxSerial);
                    varConfigFreeSwitchGateway.B2BuaEnabled = param.FreeSwitchGatewayB2BuaEnabled;
                    varConfigFreeSwitchGateway.B2BuaLocalIp = param.FreeSwitchGatewayB2BuaLocalIp;
                    varConfigFreeSwitchGateway.B2BuaLocalPort = param.FreeSwitchGatewayB2BuaLocalPort;
                    varConfigFreeSwitchGateway.B2BuaRemoteIp = param.FreeSwitchGatewayB2BuaRemoteIp;
                    varConfigFreeSwitchGateway.B2BuaRemotePort = param.FreeSwitchGatewayB2BuaRemotePort;
                    varConfigFreeSwitchGateway.B2BuaStunEnabled = param.FreeSwitchGatewayB2BuaStunServerEnabled;
                    varConfigFreeSwitchGateway.B2BuaSipProtocol = param.FreeSwitchGatewayB2BuaSipProtocol;
                    varConfigFreeSwitchGateway.BypassMedia = param.FreeSwitchGatewayBypassMedia;
                    varConfigFreeSwitchGateway.CallCenterDialInEntries = param.FreeSwitchGatewayCallCenterDialInEntriesList;
                    varConfigFreeSwitchGateway.CallerIdType = param.FreeSwitchGatewayCallerIdType;
                    varConfigFreeSwitchGateway.ConferenceDialInEntries = param.FreeSwitchGatewayConferenceDialInEntriesList;
                    varConfigFreeSwitchGateway.ConferenceUseInBandDtmf = param.FreeSwitchGatewayConferenceUseInBandDtmf;
                    // DialInPrefix and DiversionPattern get defaults only when VarConfig has no
                    // "XccGatewayInPrefix" or "XccDiversionPattern" key yet, so values from the
                    // extended settings survive. The default pattern captures the number after
                    // "<tel:" or "<sip:" with an optional "+": for "Name <sip:+123@host>" group 1
                    // is "+123". At least one non-digit must follow the number, so "<sip:123" at
                    // the very end does not match.
                    if(!varConfigFreeSwitchGateway.VarConfig.ContainsKey("XccGatewayInPrefix"))
                    {
                        varConfigFreeSwitchGateway.DialInPrefix = string.Empty;
                    }
                    if (!varConfigFreeSwitchGateway.VarConfig.ContainsKey("XccDiversionPattern"))
                    {
                        varConfigFreeSwitchGateway.DiversionPattern = "^[^<]*<(?:tel|sip):([+]?\\d+)\\D+.*$";
                    }
                    // The gateway name always mirrors the PBX name.
                    varConfigFreeSwitchGateway.GatewayName = param.Name;
                    varConfigFreeSwitchGateway.GatewayIPAddress = param.FreeSwitchGatewayGatewayHost;
                    varConfigFreeSwitchGateway.GatewayPort = param.FreeSwitchGatewayGatewayPort;
                    varConfigFreeSwitchGateway.GatewayType = (int)param.FreeSwitchGatewayType;
                    varConfigFreeSwitchGateway.GlobalFmcExt = param.FreeSwitchGatewayGlobalFmcExt;
                    varConfigFreeSwitchGateway.IsConferencePermitted = param.FreeSwitchGatewayIsConferencePermitted;
                    varConfigFreeSwitchGateway.LocalIPAddress = param.FreeSwitchGatewayLocalHost;
                    varConfigFreeSwitchGateway.LocalPort = param.FreeSwitchGatewayLocalPort;
                    varConfigFreeSwitchGateway.SipProtocol = param.FreeSwitchGatewaySipProtocol;
                    varConfigFreeSwitchGateway.SortedVoipCodecs = param.FreeSwitchGatewayVoipCodecList;
                    varConfigFreeSwitchGateway.UseRedirectingId = param.FreeSwitchGatewayUseRedirectingId;
                    varConfigFreeSwitchGateway.GwTraceWinDumpInterface = param.FreeSwitchGatewayTraceWinDumpInterface;
                    varConfigFreeSwitchGateway.GwTraceWinDumpLoopbackInterface = param.FreeSwitchGatewayDumpLoopbackInterface;
                    varConfigFreeSwitchGateway.EnableJitterBuffer = param.FreeSwitchGatewayEnableJitterBuffer;
                    varConfigFreeSwitchGateway.EnableConferenceJitterBuffer = param.FreeSwitchGatewayEnableConferenceJitterBuffer;
                    varConfigFreeSwitchGateway.JitterBufferInitialSize = param.FreeSwitchGatewayJitterBufferInitialSize;
                    varConfigFreeSwitchGateway.JitterBufferMaxSize = param.FreeSwitchGatewayJitterBufferMaxSize;
                    varConfigFreeSwitchGateway.Detach();
                    break;
                case ATTPBXConfig.MXP:
                    // An active MXP PBX needs at least one access method, over proxy or over
                    // server, while an inactive one may be saved with neither. The exception is
                    // thrown before the view is created but after the common fields are set on
                    // pbxSerial.
                    if (!param.MXPConnectionOverProxy && !param.MXPConnectionOverServer && !param.Inactive)
                        throw new Exception(ResX.Ids_NoMXPAccessMethodeDefined);
                    var varConfigMXP = new ATTConfigPBX.MXP(pbxSerial);
                    varConfigMXP.LocalPort = param.Port;
                    varConfigMXP.ProxyPort = param.MXPPortProxy;
                    varConfigMXP.PublicPort = param.MXPPortPBXToProxy;
                    if (param.MXPConnectionOverProxy)
                    {
                        if (param.MXPHostIPAddressProxy.Length == 0 || param.MXPHostIPAddressProxy == "0.0.0.0")
                            throw new Exception(ResX.Ids_ActionPBX_NoHostIPForProxy);
                        varConfigMXP.ProxyIPAddress = param.MXPHostIPAddressProxy;
                        varConfigMXP.PublicIPAddress = param.MXPHostIPAddressPBXToProxy;
                    }
                    else
                    {
                        varConfigMXP.ProxyIPAddress = String.Empty;
                        varConfigMXP.PublicIPAddress = String.Empty;
                    }
                    // LocalIPAddress comes from the general HostIPAddress only for the server
                    // route. An MXPCertClientDownloadType of 0 clears CertClientDownload, and any
                    // other value keeps the param's text.
                    if (param.MXPConnectionOverServer)
                        varConfigMXP.LocalIPAddress = param.HostIPAddress;
                    else
                        varConfigMXP.LocalIPAddress = String.Empty;
                    if (param.MXPCertClientDownloadType == 0)
                        varConfigMXP.CertClientDownload = String.Empty;
                    else
                        varConfigMXP.CertClientDownload = param.MXPCertClientDownload;
                    varConfigMXP.CertExpirationDays = param.MXPCertExpirationDays;
                    varConfigMXP.CertProviderInfo = param.MXPCertProviderInfo;
                    varConfigMXP.CertUMTSConnect = param.MXPCertUMTSConnect;
                    varConfigMXP.CertUMTSPort = param.MXPCertUMTSPort;
                    varConfigMXP.CertWLANConnect = param.MXPCertWLANConnect;
                    varConfigMXP.CertWLANPort = param.MXPCertWLANPort;
                    varConfigMXP.MXPWebLauncherURL = param.MXPUCWebSmartphoneURL;
                    varConfigMXP.Detach();
                    break;
                // These last kinds have no typed view. NoPBXFreeSwitch stores no host and port 0,
                // SipGateway stores the SIP URI as host with port 0, and every other kind takes
                // HostIPAddress and Port from the param.
                case ATTPBXConfig.NoPBXFreeSwitch:
                    pbxSerial.HostIPAddress = String.Empty;
                    pbxSerial.Port = 0;
                    break;
                case ATTPBXConfig.ObserverLAN:
                    var varConfigDefaultUserPwd = new ATTConfigPBX.DefaultUserPwd(pbxSerial);
                    varConfigDefaultUserPwd.HostIPAddress = param.TCPUserPwdHost;
                    varConfigDefaultUserPwd.Port = param.TCPUserPwdPort;
                    varConfigDefaultUserPwd.User = param.TCPUserPwdUser;
                    if (!param.TCPUserPwdPwd.Equals("***************"))
                        varConfigDefaultUserPwd.Pwd = param.TCPUserPwdPwd;
                    varConfigDefaultUserPwd.Detach();
                    break;
                case ATTPBXConfig.TelesC5:
                    var varConfigTelesC5 = new ATTConfigPBX.TelesC5(pbxSerial);
                    varConfigTelesC5.SIPAuthenticateUser = param.TelesC5SIPAuthenticateUser;
                    if (!param.TelesC5SIPAuthenticatePwd.Equals("***************"))
                        varConfigTelesC5.SIPAuthenticatePwd = param.TelesC5SIPAuthenticatePwd;
                    // Same custom-or-host-and-port rule as the Cisco case, including an empty
                    // string for port 0, for both the local and the proxy SIP values.
                    if (param.TelesC5IsSIPLocalCustom)
                    {
                        varConfigTelesC5.SIPLocalCustom = param.TelesC5SIPLocalCustom;
                    }
                    else
                    {
                        varConfigTelesC5.SIPLocalHost = param.TelesC5SIPLocalHost;
                        varConfigTelesC5.SIPLocalPort = param.TelesC5SIPLocalPort.Equals(0) ? string.Empty : param.TelesC5SIPLocalPort.ToString();
                    }
                    if (param.TelesC5IsSIPProxyCustom)
                    {
                        varConfigTelesC5.SIPProxyCustom = param.TelesC5SIPProxyCustom;
                    }
                    else
                    {
                        varConfigTelesC5.SIPProxyHost = param.TelesC5SIPProxyHost;
                        varConfigTelesC5.SIPProxyPort = param.TelesC5SIPProxyPort.Equals(0) ? string.Empty : param.TelesC5SIPProxyPort.ToString();
                    }
                    varConfigTelesC5.SIPProxySecure = param.TelesC5SIPProxySecure;
                    varConfigTelesC5.Detach();
                    break;
                case ATTPBXConfig.SipGateway:
                    pbxSerial.HostIPAddress = param.HostSIPURI;
                    pbxSerial.Port = 0;
                    break;
                default:
                    pbxSerial.HostIPAddress = param.HostIPAddress;
                    pbxSerial.Port = param.Port;
                    break;
            }
            // Line entries are appended in table order to whatever PBXLineVarConfig already holds.
            ATArrayList configList = pbxSerial.PBXLineVarConfig;
            // All rows are visited, deleted ones included, so each branch tests Undeleted on the
            // row itself.
            foreach (DataRow row in dtLineSetting.Rows)
            {
                // Each undeleted row with a real ObjectID becomes its own line entry keyed by that
                // GUID with a MinValue timestamp. Column 4 gives its name, column 5 its
                // description, and its parameters are the LineParameters rows whose ParentID
                // equals that ObjectID.
                if (row.Undeleted() && row["ObjectID"].ToString() != ATGuid.EmptyGuid().ToString())
                {
                    ATTVarConfigObjectSerial varConfig = new ATTVarConfigObjectSerial(new ATGuid(row["ObjectID"].ToString()), DateTime.MinValue);
                    UpdateLineSettingRecord(ref varConfig, row["ObjectID"].ToString(), row[4].ToString(), row[5].ToString(), dtLineParameters);
                    configList.Add(varConfig);
                }
                else if (row.Undeleted())
                {
                    // Deleted rows are skipped. A row whose ObjectID is the empty GUID does not
                    // create a new line entry: its name, description and parameters go into the
                    // first entry of PBXLineVarConfig, made with the empty GUID when there is none.
                    if (configList.Count == 0)
                        configList.Add(new ATTVarConfigObjectSerial(ATGuid.Empty, DateTime.MinValue));
                    // Index 0 is whichever entry was added first, which may be one created for an
                    // earlier row with a real ObjectID. When several empty-GUID rows exist, each
                    // overwrites this same entry, so the last one processed decides name,
                    // description and parameters.
                    ATTVarConfigObjectSerial varConfig = (ATTVarConfigObjectSerial)configList[0];
                    UpdateLineSettingRecord(ref varConfig, row["ObjectID"].ToString(), row[4].ToString(), row[5].ToString(), dtLineParameters);
                }

            }
            return pbxSerial;
        }

        /// <summary>
        /// Overwrites name and description, then replaces the entry's VarConfig with the undeleted
        /// LineParameters rows whose ParentID matches a_objectID, using column 4 as key and column
        /// 5 as value. The method changes members of the passed object and does not reassign the
        /// reference.
        /// </summary>
        private void UpdateLineSettingRecord(ref ATTVarConfigObjectSerial a_config, String a_objectID, String a_name, String a_description, DataTable a_dtCTIParameters)
        {
            a_config.Name = a_name;
            a_config.Description = a_description;
            // Single quotes in the ID are doubled so the DataTable filter stays a valid string
            // literal: an ID of ab'c gives ParentID='ab''c'. A null ID yields ParentID='' and so
            // matches rows with an empty ParentID.
            DataRow[] rows = a_dtCTIParameters.Select("ParentID='" + a_objectID?.Replace("'", "''") + "'");
            var varConfig = a_config.VarConfig;
            // Clearing before adding means a line with no matching parameter rows ends with an
            // empty VarConfig.
            varConfig.Clear();
            foreach (DataRow ctiRow in rows.Undeleted())
            {
                varConfig.Add(ctiRow[4].ToString(), ctiRow[5].ToString());
            }
        }

        /// <summary>
        /// Hosting is decided by the satellite GUID alone: empty means FreeSwitch runs locally on
        /// the Windows path, and any other value means it runs on that satellite.
        /// </summary>
        private bool IsFreeSwitchRunningOnWindows(ATGuid a_satelliteId)
        {
            return a_satelliteId.IsEmptyGuid;
        }

        /// <summary>
        /// Defaults are localhost and 8021, and each part is replaced on its own when the extended
        /// settings hold a usable value. For example, FreeSwitchHost "fs01" with no FreeSwitchPort
        /// row gives ("fs01", 8021).
        /// </summary>
        private (string ip, int port) GetFreeSwitchIpAndPortForLocalOperation(DataTable a_extendedSettings)
        {
            var ip = "localhost";
            if (TryGetFreeSwitchIpFromExtendedSettings(a_extendedSettings, out string foundIp))
            {
                ip = foundIp;
            }
            var port = 8021;
            if (TryGetFreeSwitchPortFromExtendedSettings(a_extendedSettings, out int foundPort))
            {
                port = foundPort;
            }

            return (ip, port);
        }

        /// <summary>
        /// Takes the value of the first undeleted row whose name equals FreeSwitchHost, ignoring
        /// case, and stops there even when that value is blank, so later rows with the same name
        /// are never read. It returns false when no such row exists or its value is empty or
        /// whitespace.
        /// </summary>
        private bool TryGetFreeSwitchIpFromExtendedSettings(DataTable a_extendedSettings, out string a_ip)
        {
            var ip = string.Empty;
            IterateExtendedSettings(
                a_extendedSettings, row =>
                {
                    if (!IsFreeSwitchHostIp(row))
                    {
                        return false;
                    }
                    // The result of TryGetValue is ignored: ip receives the row text either way,
                    // and the blank check happens after the loop.
                    TryGetValue(row, out ip);
                    return true;
                });
            a_ip = ip;
            return !string.IsNullOrWhiteSpace(a_ip);
        }

        /// <summary>
        /// Same first-match lookup for FreeSwitchPort, followed by int.TryParse. The value -1 marks
        /// not found, so a stored "-1" counts as absent, while "0" or "99999" are returned as they
        /// are. "abc" or no matching row gives false, and the caller keeps 8021.
        /// </summary>
        private bool TryGetFreeSwitchPortFromExtendedSettings(DataTable a_extendedSettings, out int a_port)
        {
            var portValue = string.Empty;
            IterateExtendedSettings(
                a_extendedSettings,
                row =>
                {
                    if (!IsFreeSwitchPort(row))
                    {
                        return false;
                    }
                    TryGetValue(row, out portValue);
                    return true;
                });
            a_port = -1;
            if (int.TryParse(portValue, out int port))
            {
                a_port = port;
            }
            return a_port != -1;
        }

        /// <summary>
        /// Walks the undeleted rows in order and stops at the first row for which the callback
        /// returns true. The callback does its real work as a side effect, such as capturing a
        /// value.
        /// </summary>
        private void IterateExtendedSettings(DataTable a_extendedSettings, Func<DataRow, bool> a_breakIteration)
        {
            foreach (DataRow row in a_extendedSettings.Rows.Undeleted())
            {
                if (a_breakIteration(row)) { return; }
            }
        }

        private bool IsFreeSwitchHostIp(DataRow a_row)
        {
            return IsSetting(a_row, "FreeSwitchHost");
        }

        /// <summary>
        /// Compares column 4 with the setting name after culture-sensitive ToLower on both sides,
        /// so "FREESWITCHHOST" matches "FreeSwitchHost".
        /// </summary>
        private bool IsSetting(DataRow a_row, string a_settingName)
        {
            return a_row[4].ToString().ToLower() == a_settingName.ToLower();
        }

        /// <summary>
        /// Always writes column 5 as text, so a_value is set even when false is returned for a
        /// blank value.
        /// </summary>
        private bool TryGetValue(DataRow a_row, out string a_value)
        {
            a_value = a_row[5].ToString();
            return !string.IsNullOrWhiteSpace(a_value);
        }

        private bool IsFreeSwitchPort(DataRow a_row)
        {
            return IsSetting(a_row, "FreeSwitchPort");
        }

        /// <summary>
        /// The satellite's record supplies SatelliteHost as the host; the port is fixed at 8021 on
        /// this path, with no setting that overrides it.
        /// </summary>
        private (string ip, int port) GetFreeSwitchIpAndPortFromSatellite(ATGuid a_satelliteId)
        {
            var satInfo = SatelliteManager.GetSatelliteInfo(a_satelliteId);
            return (satInfo.SatelliteInfo.SatelliteHost, 8021);
        }

        /// <summary>
        /// Lazily loads the satellite manager through ATLoaderServices under m_sync, so concurrent
        /// first calls load it once. When the loaded object is not an ISatelliteManager the field
        /// stays null, the null is returned, and the next access tries to load again.
        /// </summary>
        private ISatelliteManager SatelliteManager
        {
            get
            {
                lock (m_sync)
                {
                    m_satelliteManager = m_satelliteManager
                        ?? ATLoaderServices.GetObject(
                            "SatelliteManagement",
                            "SatelliteManagementManager") as ISatelliteManager;
                }
                // The field is read outside the lock. Once set it is only ever reassigned to
                // itself, so this returns the loaded instance.
                return m_satelliteManager;
            }
        }

        /// <summary>
        /// Called only on the local path, where a before-save value of "satellite" means the host
        /// moved from a Linux satellite to this machine. Any other value, null included, gives
        /// false.
        /// </summary>
        private bool WasXccHostChangedFromLinuxToWindows(CFGPBXParam a_param)
        {
            return a_param.FreeSwitchHostLocalOrLinuxBeforeSave == "satellite";
        }

        /// <summary>
        /// Called only on the satellite path, where "local" before saving means the host moved from
        /// this machine to a satellite.
        /// </summary>
        private bool WasXccHostChangedFromWindowsToLinux(CFGPBXParam a_param)
        {
            return a_param.FreeSwitchHostLocalOrLinuxBeforeSave == "local";
        }

        /// <summary>
        /// Upserts each default into VarConfig: existing keys are overwritten, missing ones are
        /// added and keys not in a_settings stay. Applying the Windows defaults over {XccOs: linux,
        /// X: 1} gives XccOs "win" and X "1", plus XccStartService "true" and the loopback ACL.
        /// </summary>
        private void SetXccSettings(
            ATStringDictionary a_pbxSerialVarConfig,
            IReadOnlyDictionary<string, string> a_settings)
        {
            foreach (var setting in a_settings)
            {
                if (a_pbxSerialVarConfig.ContainsKey(setting.Key))
                {
                    a_pbxSerialVarConfig[setting.Key] = setting.Value;
                }
                else
                {
                    a_pbxSerialVarConfig.Add(setting.Key, setting.Value);
                }
            }
        }

        /// <summary>
        /// Fills ATTPBXObjectSerial with data from the param object
        /// </summary>
        /// <param name="a_objectID">GUID of the object that should be updated</param>
        /// <param name="a_param">Param object</param>
        /// <param name="a_fillVarConfig">Action that fills the varConfig of the ATTPBXObjectSerial object</param>
        public ATTPBXObjectSerial FillATTPBXObjectSerial(string a_objectID, IATVisualParamObject a_param, Action<ATStringDictionary> a_fillVarConfig = null)
        {
            // The cast is unconditional, so a param of another type throws InvalidCastException.
            CFGPBXParam param = (CFGPBXParam)a_param;
            IATTConfigManager telConfMg = ConfigVisTelephonyServices.GetTelephonyConfigManager();
            IATTPBXManager pbxMg = telConfMg.PBXManager;
            // The PBX is looked up by param.Guid, and a_objectID appears only in the not-found
            // exception message. Only the first result is used.
            var arrPbx = pbxMg.Query(ATTPBXQueryParam.ByGuid, param.Guid.ToString());
            if (arrPbx.Count.Equals(0))
                throw new Exception(ResX.Ids_Ex_noObjectWithGUIDFound(a_objectID));
            ATTPBXObjectSerial pbxSerial = (ATTPBXObjectSerial)arrPbx[0];
            // Holds the caller's VarConfig content. It stays empty when no callback is passed, and
            // then every fillFromParam call below empties the stored VarConfig.
            var varConfig = new ATStringDictionary();
            if (a_fillVarConfig != null)
            {
                a_fillVarConfig(varConfig);
            }
            // Replaces the target VarConfig with a copy of varConfig. Each case calls it before
            // writing typed properties, so nothing those setters write is removed by its Clear.
            Action<ATStringDictionary> fillFromParam = (vc) =>
            {
                vc.Clear();
                foreach (DictionaryEntry entry in varConfig)
                    vc.Add((String)entry.Key, (String)entry.Value);
            };
            pbxSerial.DialParamGuid = param.DialParam;
            pbxSerial.Enabled = !param.Inactive;
            pbxSerial.LogMode = (ATTPBXLogMode)param.LogMode;
            pbxSerial.LogPath = param.LogPath;
            pbxSerial.ModifyTimeStamp = param.ModifyTimeStamp;
            pbxSerial.Name = param.Name;
            // A PbxType of 0 keeps the stored type, so the switch still picks the stored kind when
            // the param carries no type.
            if (param.PbxType != 0)
                pbxSerial.PBXType = (ATTPBXType)param.PbxType;

            // Same per-kind mapping as in GenerateATTPBXObjectSerial, except that each case first
            // replaces VarConfig through fillFromParam.
            switch (pbxMg.PBXTypeToPBXConfig(pbxSerial.PBXType))
            {
                case ATTPBXConfig.AlcateOXE:
                    var varConfigAlcateOXE = new ATTConfigPBX.AlcateOXE(pbxSerial);
                    fillFromParam(varConfigAlcateOXE.VarConfig);
                    varConfigAlcateOXE.HostIPAddress = param.AlcatelHost;
                    varConfigAlcateOXE.Port = param.AlcatelPort;
                    varConfigAlcateOXE.TerminalHost = param.AlcatelTerminalHost;
                    varConfigAlcateOXE.TerminalPort = param.AlcatelTerminalPort;
                    varConfigAlcateOXE.TerminalUser = param.AlcatelTerminalUser;
                    if (!param.AlcatelTerminalPwd.Equals("***************"))
                        varConfigAlcateOXE.TerminalPwd = param.AlcatelTerminalPwd;
                    varConfigAlcateOXE.Detach();
                    break;
                case ATTPBXConfig.AvayaDMCC:
                    var varConfigAvayaDMCC = new ATTConfigPBX.AvayaDMCC(pbxSerial);
                    fillFromParam(varConfigAvayaDMCC.VarConfig);
                    varConfigAvayaDMCC.HostIPAddress = param.AvayaHost;
                    varConfigAvayaDMCC.Port = param.AvayaPort;
                    varConfigAvayaDMCC.AvayaSwitchName = param.AvayaSwitchName;
                    varConfigAvayaDMCC.AvayaUser = param.AvayaUser;
                    if (!param.AvayaPwd.Equals("***************"))
                        varConfigAvayaDMCC.AvayaPwd = param.AvayaPwd;
                    varConfigAvayaDMCC.Detach();
                    break;
                case ATTPBXConfig.Broadsoft:
                    var varConfigBroadsoftDLAN = new ATTConfigPBX.BroadsoftDLAN(pbxSerial);
                    fillFromParam(varConfigBroadsoftDLAN.VarConfig);
                    varConfigBroadsoftDLAN.User = param.TCPUserPwdUser;
                    if (!param.TCPUserPwdPwd.Equals("***************"))
                        varConfigBroadsoftDLAN.Pwd = param.TCPUserPwdPwd;
                    varConfigBroadsoftDLAN.Detach();
                    break;
                case ATTPBXConfig.Innovaphone:
                    var varConfigInnovaphone = new ATTConfigPBX.Innovaphone(pbxSerial);
                    fillFromParam(varConfigInnovaphone.VarConfig);
                    varConfigInnovaphone.ConnectionType = param.ConnectionType;
                    varConfigInnovaphone.Domain = param.TCPUserPwdHost;
                    varConfigInnovaphone.Port = param.TCPUserPwdPort;
                    varConfigInnovaphone.User = param.TCPUserPwdUser;
                    if (!param.TCPUserPwdPwd.Equals("***************"))
                        varConfigInnovaphone.Pwd = param.TCPUserPwdPwd;
                    varConfigInnovaphone.Detach();
                    break;
                case ATTPBXConfig.Cisco:
                    var varConfigCisco = new ATTConfigPBX.Cisco(pbxSerial);
                    fillFromParam(varConfigCisco.VarConfig);
                    varConfigCisco.AXLHost = param.CiscoAXLHost;
                    varConfigCisco.AXLSSL = param.CiscoAXLSSL;
                    varConfigCisco.AXLUser = param.CiscoAXLUser;
                    if (!param.CiscoAXLPwd.Equals("***************"))
                        varConfigCisco.AXLPwd = param.CiscoAXLPwd;
                    if (param.CiscoIsSIPLocalCustom)
                    {
                        varConfigCisco.SIPLocalCustom = param.CiscoSIPLocalCustom;
                    }
                    else
                    {
                        varConfigCisco.SIPLocalHost = param.CiscoSIPLocalHost;
                        varConfigCisco.SIPLocalPort = param.CiscoSIPLocalPort.Equals(0) ? string.Empty : param.CiscoSIPLocalPort.ToString();
                    }
                    if (param.CiscoIsSIPProxyCustom)
                    {
                        varConfigCisco.SIPProxyCustom = param.CiscoSIPProxyCustom;
                    }
                    else
                    {
                        varConfigCisco.SIPProxyHost = param.CiscoSIPProxyHost;
                        varConfigCisco.SIPProxyPort = param.CiscoSIPProxyPort.Equals(0) ? string.Empty : param.CiscoSIPProxyPort.ToString();
                    }
                    varConfigCisco.Detach();
                    break;
                case ATTPBXConfig.FreeSwitch:
                    var varConfigFreeSwitch = new ATTConfigPBX.FreeSwitch(pbxSerial);
                    fillFromParam(varConfigFreeSwitch.VarConfig);
                    varConfigFreeSwitch.SatelliteID = param.SatelliteGuid;
                    varConfigFreeSwitch.RtpStartPort = param.FreeSwitchRtpStartPort;
                    varConfigFreeSwitch.RtpEndPort = param.FreeSwitchRtpEndPort;
                    varConfigFreeSwitch.EnableHolePunching = param.FreeSwitchEnableHolePunching;
                    varConfigFreeSwitch.XccLocalAclEntries = param.FreeSwitchLocalAclList;
                    varConfigFreeSwitch.XccWanAclEntries = param.FreeSwitchWanAclList;
                    varConfigFreeSwitch.NetworkTraceAdapter = param.FreeSwitchNetworkTraceAdapterList;
                    if (IsFreeSwitchRunningOnWindows(param.SatelliteGuid))
                    {
                        (varConfigFreeSwitch.HostIPAddress, varConfigFreeSwitch.Port) = GetFreeSwitchIpAndPortForLocalOperation(param.ExtendedSettings.Tables["ExtendedSettings"]);
                        if (WasXccHostChangedFromLinuxToWindows(param))
                        {
                            SetXccSettings(varConfigFreeSwitch.VarConfig, m_xccDefaultSettingsRunningOnWindows);
                        }
                    }
                    else
                    {
                        (varConfigFreeSwitch.HostIPAddress, varConfigFreeSwitch.Port) = GetFreeSwitchIpAndPortFromSatellite(param.SatelliteGuid);
                        if (WasXccHostChangedFromWindowsToLinux(param))
                        {
                            SetXccSettings(varConfigFreeSwitch.VarConfig, m_xccDefaultSettingsRunningInLinuxSatellite);
                        }
                    }
                    varConfigFreeSwitch.Detach();
                    break;
                case ATTPBXConfig.FreeSwitchGateway:
                    var varConfigFreeSwitchGateway = new ATTConfigPBX.FreeSwitchGateway(pbxSerial);
                    fillFromParam(varConfigFreeSwitchGateway.VarConfig);
                    varConfigFreeSwitchGateway.B2BuaEnabled = param.FreeSwitchGatewayB2BuaEnabled;
                    varConfigFreeSwitchGateway.B2BuaLocalIp = param.FreeSwitchGatewayB2BuaLocalIp;
                    varConfigFreeSwitchGateway.B2BuaLocalPort = param.FreeSwitchGatewayB2BuaLocalPort;
                    varConfigFreeSwitchGateway.B2BuaRemoteIp = param.FreeSwitchGatewayB2BuaRemoteIp;
                    varConfigFreeSwitchGateway.B2BuaRemotePort = param.FreeSwitchGatewayB2BuaRemotePort;
                    varConfigFreeSwitchGateway.B2BuaStunEnabled = param.FreeSwitchGatewayB2BuaStunServerEnabled;
                    varConfigFreeSwitchGateway.B2BuaSipProtocol = param.FreeSwitchGatewayB2BuaSipProtocol;
                    varConfigFreeSwitchGateway.BypassMedia = param.FreeSwitchGatewayBypassMedia;
                    varConfigFreeSwitchGateway.CallCenterDialInEntries = param.FreeSwitchGatewayCallCenterDialInEntriesList;
                    varConfigFreeSwitchGateway.CallerIdType = param.FreeSwitchGatewayCallerIdType;
                    varConfigFreeSwitchGateway.ConferenceDialInEntries = param.FreeSwitchGatewayConferenceDialInEntriesList;
                    varConfigFreeSwitchGateway.ConferenceUseInBandDtmf = param.FreeSwitchGatewayConferenceUseInBandDtmf;
                    // The key checks read the caller's dictionary, which fillFromParam has just
                    // copied into the view's VarConfig.
                    if (!varConfig.ContainsKey("XccGatewayInPrefix"))
                    {
                        varConfigFreeSwitchGateway.DialInPrefix = string.Empty;
                    }
                    if (!varConfig.ContainsKey("XccDiversionPattern"))
                    {
                        varConfigFreeSwitchGateway.DiversionPattern = "^[^<]*<(?:tel|sip):([+]?\\d+)\\D+.*$";
                    }
                    varConfigFreeSwitchGateway.GatewayName = param.Name;
                    varConfigFreeSwitchGateway.GatewayIPAddress = param.FreeSwitchGatewayGatewayHost;
                    varConfigFreeSwitchGateway.GatewayPort = param.FreeSwitchGatewayGatewayPort;
                    varConfigFreeSwitchGateway.GatewayType = (int)param.FreeSwitchGatewayType;
                    varConfigFreeSwitchGateway.GlobalFmcExt = param.FreeSwitchGatewayGlobalFmcExt;
                    varConfigFreeSwitchGateway.IsConferencePermitted = param.FreeSwitchGatewayIsConferencePermitted;
                    varConfigFreeSwitchGateway.LocalIPAddress = param.FreeSwitchGatewayLocalHost;
                    varConfigFreeSwitchGateway.LocalPort = param.FreeSwitchGatewayLocalPort;
                    varConfigFreeSwitchGateway.SipProtocol = param.FreeSwitchGatewaySipProtocol;
                    varConfigFreeSwitchGateway.SortedVoipCodecs = param.FreeSwitchGatewayVoipCodecList;
                    varConfigFreeSwitchGateway.UseRedirectingId = param.FreeSwitchGatewayUseRedirectingId;
                    varConfigFreeSwitchGateway.GwTraceWinDumpInterface = param.FreeSwitchGatewayTraceWinDumpInterface;
                    varConfigFreeSwitchGateway.GwTraceWinDumpLoopbackInterface = param.FreeSwitchGatewayDumpLoopbackInterface;
                    varConfigFreeSwitchGateway.EnableJitterBuffer = param.FreeSwitchGatewayEnableJitterBuffer;
                    varConfigFreeSwitchGateway.EnableConferenceJitterBuffer = param.FreeSwitchGatewayEnableConferenceJitterBuffer;
                    varConfigFreeSwitchGateway.JitterBufferInitialSize = param.FreeSwitchGatewayJitterBufferInitialSize;
                    varConfigFreeSwitchGateway.JitterBufferMaxSize = param.FreeSwitchGatewayJitterBufferMaxSize;
                    varConfigFreeSwitchGateway.Detach();
                    break;
                // The access-method check runs before fillFromParam, so a throw leaves the stored
                // VarConfig as it was, although the common fields above are already changed on the
                // queried object.
                case ATTPBXConfig.MXP:
                    if (!param.MXPConnectionOverProxy && !param.MXPConnectionOverServer && !param.Inactive)
                        throw new Exception(ResX.Ids_NoMXPAccessMethodeDefined);
                    var varConfigMXP = new ATTConfigPBX.MXP(pbxSerial);
                    fillFromParam(varConfigMXP.VarConfig);
                    varConfigMXP.LocalPort = param.Port;
                    varConfigMXP.ProxyPort = param.MXPPortProxy;
                    varConfigMXP.PublicPort = param.MXPPortPBXToProxy;
                    if (param.MXPConnectionOverProxy)
                    {
                        if (param.MXPHostIPAddressProxy.Length == 0 || param.MXPHostIPAddressProxy == "0.0.0.0")
                            throw new Exception(ResX.Ids_ActionPBX_NoHostIPForProxy);
                        varConfigMXP.ProxyIPAddress = param.MXPHostIPAddressProxy;
                        varConfigMXP.PublicIPAddress = param.MXPHostIPAddressPBXToProxy;
                    }
                    else
                    {
                        varConfigMXP.ProxyIPAddress = String.Empty;
                        varConfigMXP.PublicIPAddress = String.Empty;
                    }
                    if (param.MXPConnectionOverServer)
                        varConfigMXP.LocalIPAddress = param.HostIPAddress;
                    else
                        varConfigMXP.LocalIPAddress = String.Empty;
                    if (param.MXPCertClientDownloadType == 0)
                        varConfigMXP.CertClientDownload = String.Empty;
                    else
                        varConfigMXP.CertClientDownload = param.MXPCertClientDownload;
                    // On this path CertCryptoVersion and MinCryptoVersion are also written from
                    // the param.
                    varConfigMXP.CertCryptoVersion = param.MXPCertCryptoVersion;
                    varConfigMXP.CertExpirationDays = param.MXPCertExpirationDays;
                    varConfigMXP.CertProviderInfo = param.MXPCertProviderInfo;
                    varConfigMXP.CertUMTSConnect = param.MXPCertUMTSConnect;
                    varConfigMXP.CertUMTSPort = param.MXPCertUMTSPort;
                    varConfigMXP.CertWLANConnect = param.MXPCertWLANConnect;
                    varConfigMXP.CertWLANPort = param.MXPCertWLANPort;
                    varConfigMXP.MinCryptoVersion = param.MXPMinCryptoVersion;
                    varConfigMXP.MXPWebLauncherURL = param.MXPUCWebSmartphoneURL;
                    varConfigMXP.Detach();
                    break;
                // Kinds without a typed view still receive the caller's VarConfig on pbxSerial
                // itself before host and port are set.
                case ATTPBXConfig.NoPBXFreeSwitch:
                    fillFromParam(pbxSerial.VarConfig);
                    pbxSerial.HostIPAddress = String.Empty;
                    pbxSerial.Port = 0;
                    break;
                case ATTPBXConfig.ObserverLAN:
                    var varConfigDefaultUserPwd = new ATTConfigPBX.DefaultUserPwd(pbxSerial);
                    fillFromParam(varConfigDefaultUserPwd.VarConfig);
                    varConfigDefaultUserPwd.HostIPAddress = param.TCPUserPwdHost;
                    varConfigDefaultUserPwd.Port = param.TCPUserPwdPort;
                    varConfigDefaultUserPwd.User = param.TCPUserPwdUser;
                    if (!param.TCPUserPwdPwd.Equals("***************"))
                        varConfigDefaultUserPwd.Pwd = param.TCPUserPwdPwd;
                    varConfigDefaultUserPwd.Detach();
                    break;
                case ATTPBXConfig.TelesC5:
                    var varConfigTelesC5 = new ATTConfigPBX.TelesC5(pbxSerial);
                    fillFromParam(varConfigTelesC5.VarConfig);
                    varConfigTelesC5.SIPAuthenticateUser = param.TelesC5SIPAuthenticateUser;
                    if (!param.TelesC5SIPAuthenticatePwd.Equals("***************"))
                        varConfigTelesC5.SIPAuthenticatePwd = param.TelesC5SIPAuthenticatePwd;
                    if (param.TelesC5IsSIPLocalCustom)
                    {
                        varConfigTelesC5.SIPLocalCustom = param.TelesC5SIPLocalCustom;
                    }
                    else
                    {
                        varConfigTelesC5.SIPLocalHost = param.TelesC5SIPLocalHost;
                        varConfigTelesC5.SIPLocalPort = param.TelesC5SIPLocalPort.Equals(0) ? string.Empty : param.TelesC5SIPLocalPort.ToString();
                    }
                    if (param.TelesC5IsSIPProxyCustom)
                    {
                        varConfigTelesC5.SIPProxyCustom = param.TelesC5SIPProxyCustom;
                    }
                    else
                    {
                        varConfigTelesC5.SIPProxyHost = param.TelesC5SIPProxyHost;
                        varConfigTelesC5.SIPProxyPort = param.TelesC5SIPProxyPort.Equals(0) ? string.Empty : param.TelesC5SIPProxyPort.ToString();
                    }
                    varConfigTelesC5.SIPProxySecure = param.TelesC5SIPProxySecure;
                    varConfigTelesC5.Detach();
                    break;
                case ATTPBXConfig.SipGateway:
                    fillFromParam(pbxSerial.VarConfig);
                    pbxSerial.HostIPAddress = param.HostSIPURI;
                    pbxSerial.Port = 0;
                    break;
                default:
                    fillFromParam(pbxSerial.VarConfig);
                    pbxSerial.HostIPAddress = param.HostIPAddress;
                    pbxSerial.Port = param.Port;
                    break;
            }
            return pbxSerial;
        }

        /// <summary>
        /// Null arguments make this a no-op. A retry count of 0 writes nothing and keeps any
        /// existing entry, and any other value is stored as text, so 3 becomes "3".
        /// IsConnectionTestSupported is not consulted here.
        /// </summary>
        internal void UpdateRetryCountCreate(ATTPBXObjectSerial a_pbxSerial, CFGPBXParam a_pbxParam)
        {
            if (a_pbxSerial == null || a_pbxParam == null)
                return;
            if (a_pbxParam.AuthenticationRetryCount == 0)
            {
                return;
            }
            a_pbxSerial.VarConfig["AuthenticationRetryCount"] = a_pbxParam.AuthenticationRetryCount.ToString();
        }

        /// <summary>
        /// Nothing changes unless the PBX supports connection tests and already stores a retry
        /// count. A retry count of 0 removes the stored one; a lower value than the stored one is
        /// ignored.
        /// </summary>
        internal void UpdateRetryCountModify(ATTPBXObjectSerial a_pbxSerial, CFGPBXParam a_pbxParam)
        {
            if (a_pbxSerial == null || a_pbxParam == null || !a_pbxParam.IsConnectionTestSupported)
                return;
            if (!a_pbxSerial.VarConfig.ContainsKey("AuthenticationRetryCount"))
            {
                return;
            }
            if (a_pbxParam.AuthenticationRetryCount == 0)
            {
                a_pbxSerial.VarConfig.Remove("AuthenticationRetryCount");
                return;
            }
            else if (a_pbxParam.AuthenticationRetryCount < a_pbxSerial.GetVarConfigInt("AuthenticationRetryCount", 0))
            {
                return;
            }
            // Reached only for a count at or above the stored one, with GetVarConfigInt given 0 as
            // its default. A stored 5 with a new 3 returns early, a new 7 stores "7", and an equal
            // 5 rewrites "5".
            a_pbxSerial.VarConfig["AuthenticationRetryCount"] = a_pbxParam.AuthenticationRetryCount.ToString();
        }

        /// <summary>
        /// Finds the type key whose name equals the name of ATTPBXType.FreeSwitch, ignoring case,
        /// queries the PBXs of that type and returns the satellite GUID of the first one. It
        /// returns ATGuid.Empty when no such type or PBX exists, and also when that first PBX has
        /// no satellite.
        /// </summary>
        internal ATGuid GetSatelliteGuidFromXcc()//Telephony xcc's satellite guid
        {
            IATTConfigManager telConfMg = ConfigVisTelephonyServices.GetTelephonyConfigManager();
            IATTPBXManager pbxMg = telConfMg.PBXManager;

            // QueryTypes is read as a table of type keys to type names, and the match is made on
            // the name text, not on the enum value.
            Hashtable htTypes = pbxMg.QueryTypes();
            string typeGuid = null;
            foreach (DictionaryEntry entry in htTypes)
            {
                if (string.Equals(entry.Value.ToString(), ATTPBXType.FreeSwitch.ToString(), StringComparison.CurrentCultureIgnoreCase))
                {
                    typeGuid = entry.Key.ToString();
                    break;
                }
            }
            if (typeGuid == null)
            {
                return ATGuid.Empty;
            }
            var arrPbx = pbxMg.Query(ATTPBXQueryParam.ByType, typeGuid);
            var enumerator = arrPbx.GetEnumerator();
            var satelliteGuid = ATGuid.Empty;
            if (enumerator.MoveNext())
            {
                ATTPBXObjectSerial pbxSerial = (ATTPBXObjectSerial)enumerator.Current;
                // The satellite GUID is taken from a param object built from the PBX, not read
                // from the PBX object directly.
                CFGPBXParam param = ParamObjectFactory.CreatePBXParam(pbxSerial);
                satelliteGuid = param.SatelliteGuid;
            }
            return satelliteGuid;
        }

        /// <summary>
        /// Keys that SetXccSettings writes into VarConfig through the two default dictionaries.
        /// </summary>
        private static class XccSettings
        {
            public const string Os = "XccOs";
            public const string StartService = "XccStartService";
            public const string EventSocketAcl = "XccEventSocketACLs";
        }
    }
}
