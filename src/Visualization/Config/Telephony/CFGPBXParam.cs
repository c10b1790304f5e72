using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Parameter object of the PBX (telephony connection) dialogs: common fields, the selection lists and the fields of each PBX family.</summary>
    public class CFGPBXParam : ATVisualParamObject
    {
        /// <summary>How MXP clients get their certificate client.</summary>
        public enum MXPCertClientDownloadTypes
        {
            /// <summary>No download.</summary>
            NoDownload = 0,
            /// <summary>Download from MXPCertClientDownload.</summary>
            DownloadFromURL
        }

        /// <summary>Fills the common fields and the selection lists; TCPUserPwdHost/Port and HostSIPURI start as the host and port, a new PBX without dial parameters gets the default ones.</summary>
        public CFGPBXParam(ATGuid a_guid, string a_name, DateTime a_modifyTimeStamp, string a_description, ATTPBXConfig a_pbxConfig, int a_pbxType,
            string a_hostIPAddress, int a_port, ATGuid a_dialParam, int a_logMode, string a_logPath, bool a_inactive,
            List<Tuple<string, bool>> a_pbxTypeInfoTAPI, List<DictionaryEntry> a_pbxTypeList, Hashtable a_pbxTypeMapping, ListDictionary a_dialParamList,
            DataSet a_extendedSettings, DataSet a_lineParameters, Dictionary<int, string> a_callerIdTypeList, Dictionary<ATTSipGwType, string> a_sipGatewayTypeList,
            Dictionary<int, string> a_sipProtocolList, ATGuid a_defaultDialParam, string a_localIPAddress, Dictionary<string, string> a_callerIdFlagList,
            Dictionary<string, string> a_languageList, int a_ucWebSmartphoneSSLPort, string a_ucWebSmartphoneURLExample, bool a_isConnectionTestSupported,
            Dictionary<int, string> a_winDumpAdapterList, Dictionary<int, string> a_winDumpLoopbackAdapterList, int a_defaultWinDumpAdapter, int a_defaultWinDumpLoopbackAdapter,
            Dictionary<ATGuid, string> a_satelliteList, ATGuid a_satelliteGuid, int a_rtpStartPort, int a_rtpEndPort, bool a_enableHolePunching,
            List<ATTConfigPBX.FreeSwitch.XccAclEntry> a_localAclList, List<ATTConfigPBX.FreeSwitch.XccAclEntry> a_wanAclList, List<ushort> a_networkTraceAdapterList)
        {
            Guid = a_guid;
            Name = a_name;
            ModifyTimeStamp = a_modifyTimeStamp;
            Description = a_description;
            PbxConfig = a_pbxConfig;
            PbxType = a_pbxType;
            HostIPAddress = a_hostIPAddress;
            Port = a_port;
            TCPUserPwdHost = a_hostIPAddress;
            TCPUserPwdPort = a_port;
            HostSIPURI = a_hostIPAddress;
            DialParam = a_guid.IsEmptyGuid && a_dialParam.IsEmptyGuid ? a_defaultDialParam : a_dialParam;
            LogMode = a_logMode;
            LogPath = a_logPath;
            Inactive = a_inactive;
            PbxTypeInfoTAPI = a_pbxTypeInfoTAPI;
            PbxTypeList = a_pbxTypeList;
            PbxTypeMapping = a_pbxTypeMapping;
            DialParamList = a_dialParamList;
            ExtendedSettings = a_extendedSettings;
            LineParameters = a_lineParameters;
            FreeSwitchGatewayCallerIdTypeList = a_callerIdTypeList;
            FreeSwitchGatewayTypeList = a_sipGatewayTypeList;
            FreeSwitchGatewaySipProtocolList = a_sipProtocolList;
            DefaultDialParam = a_defaultDialParam;
            LocalIPAddress = a_localIPAddress;
            FreeSwitchGatewayCallerIdFlagList = a_callerIdFlagList;
            LanguageList = a_languageList;
            UCWebSmartphoneSSLPort = a_ucWebSmartphoneSSLPort;
            UCWebSmartphoneURLExample = a_ucWebSmartphoneURLExample;
            IsConnectionTestSupported = a_isConnectionTestSupported;
            WinDumpAdapterList = a_winDumpAdapterList;
            WinDumpLoopbackAdapterList = a_winDumpLoopbackAdapterList;
            DefaultWinDumpAdapter = a_defaultWinDumpAdapter;
            DefaultWinDumpLoopbackAdapter = a_defaultWinDumpLoopbackAdapter;
            SatelliteList = a_satelliteList;
            SatelliteGuid = a_satelliteGuid;
            FreeSwitchHostLocalOrLinux = a_satelliteGuid.IsEmptyGuid ? "local" : "satellite";
            FreeSwitchHostLocalOrLinuxBeforeSave = FreeSwitchHostLocalOrLinux;
            FreeSwitchRtpStartPort = a_rtpStartPort;
            FreeSwitchRtpEndPort = a_rtpEndPort;
            FreeSwitchEnableHolePunching = a_enableHolePunching;
            FreeSwitchLocalAclList = a_localAclList;
            FreeSwitchWanAclList = a_wanAclList;
            FreeSwitchNetworkTraceAdapterList = a_networkTraceAdapterList;
        }

        /// <summary>Starts change tracking once the fields of the given PBX family are filled.</summary>
        public void AddChangeListener(ATTPBXConfig a_pbxConfig)
        {
            PbxConfig = a_pbxConfig;
            AddChangeListener();
        }

        #region common
        /// <summary>Guid of the PBX; empty for a new one.</summary>
        public ATGuid Guid { get; set; }
        /// <summary>Name of the PBX.</summary>
        public string Name { get; set; }
        /// <summary>Last modification time.</summary>
        public DateTime ModifyTimeStamp { get; set; }
        /// <summary>Description of the PBX.</summary>
        public string Description { get; set; }
        /// <summary>Configuration family of the PBX type.</summary>
        public ATTPBXConfig PbxConfig { get; set; }
        /// <summary>PBX type as number (ATTPBXType).</summary>
        public int PbxType { get; set; }
        /// <summary>Host of the PBX.</summary>
        public string HostIPAddress { get; set; }
        /// <summary>Port of the PBX.</summary>
        public int Port { get; set; }
        /// <summary>Host and port as "host:port".</summary>
        public string Binding { get => Bind(HostIPAddress, Port); set => (HostIPAddress, Port) = Unbind(value); }
        /// <summary>SIP URI of a SIP gateway.</summary>
        public string HostSIPURI { get; set; }
        /// <summary>Guid of the dial parameters.</summary>
        public ATGuid DialParam { get; set; }
        /// <summary>Default dial parameters for this PBX kind.</summary>
        public ATGuid DefaultDialParam { get; set; }
        /// <summary>Log mode as number (ATTPBXLogMode).</summary>
        public int LogMode { get; set; }
        /// <summary>Log path.</summary>
        public string LogPath { get; set; }
        /// <summary>True when the PBX is deactivated.</summary>
        public bool Inactive { get; set; }
        /// <summary>First local IPv4 address of the server.</summary>
        public string LocalIPAddress { get; set; }
        /// <summary>Extended settings (table "ExtendedSettings").</summary>
        public DataSet ExtendedSettings { get; set; }
        /// <summary>Line settings (tables "LineSettings" and "ExtendedSettings").</summary>
        public DataSet LineParameters { get; set; }
        /// <summary>True when the catalogue of line settings (not of the PBX) is asked for.</summary>
        public bool QueryLineVarConfig { get; set; }
        /// <summary>True when the action only tests the connection and saves nothing.</summary>
        public bool IsConnectionTest { get; set; }
        /// <summary>True when the PBX type supports a connection test.</summary>
        public bool IsConnectionTestSupported { get; set; }
        /// <summary>True when the connection test must authenticate again.</summary>
        public bool ForceAuthentication { get; set; }
        /// <summary>Authentication retries; 0 keeps the default.</summary>
        public int AuthenticationRetryCount { get; set; }
        /// <summary>Directory connector information of the object.</summary>
        public object DCObjectInfo { get; set; }
        #endregion

        #region selection lists
        /// <summary>TAPI PBX types (name, licensed).</summary>
        public List<Tuple<string, bool>> PbxTypeInfoTAPI { get; set; }
        /// <summary>Selectable PBX types.</summary>
        public List<DictionaryEntry> PbxTypeList { get; set; }
        /// <summary>PBX type to configuration family.</summary>
        public Hashtable PbxTypeMapping { get; set; }
        /// <summary>Selectable dial parameters (Guid to name).</summary>
        public ListDictionary DialParamList { get; set; }
        /// <summary>Caller id types of a gateway.</summary>
        public Dictionary<int, string> FreeSwitchGatewayCallerIdTypeList { get; set; }
        /// <summary>SIP gateway types.</summary>
        public Dictionary<ATTSipGwType, string> FreeSwitchGatewayTypeList { get; set; }
        /// <summary>SIP protocols (0 UDP, 1 TCP).</summary>
        public Dictionary<int, string> FreeSwitchGatewaySipProtocolList { get; set; }
        /// <summary>Call center queues ("containerId|queueId" to name).</summary>
        public Dictionary<string, string> FreeSwitchGatewayCallerIdFlagList { get; set; }
        /// <summary>Languages (code to name).</summary>
        public Dictionary<string, string> LanguageList { get; set; }
        /// <summary>WinDump adapters for SIP traces (index to name).</summary>
        public Dictionary<int, string> WinDumpAdapterList { get; set; }
        /// <summary>WinDump loopback adapters (index to name).</summary>
        public Dictionary<int, string> WinDumpLoopbackAdapterList { get; set; }
        /// <summary>Index of the default WinDump adapter.</summary>
        public int DefaultWinDumpAdapter { get; set; }
        /// <summary>Index of the default WinDump loopback adapter.</summary>
        public int DefaultWinDumpLoopbackAdapter { get; set; }
        /// <summary>Satellites (Guid to name).</summary>
        public Dictionary<ATGuid, string> SatelliteList { get; set; }
        /// <summary>SSL port of the smartphone web client.</summary>
        public int UCWebSmartphoneSSLPort { get; set; }
        /// <summary>Example URL of the smartphone web client.</summary>
        public string UCWebSmartphoneURLExample { get; set; }
        #endregion

        #region FreeSwitch
        /// <summary>Satellite the softswitch runs on; empty for this host.</summary>
        public ATGuid SatelliteGuid { get; set; }
        /// <summary>"local" or "satellite".</summary>
        public string FreeSwitchHostLocalOrLinux { get; set; }
        /// <summary>FreeSwitchHostLocalOrLinux as it was when the object was built.</summary>
        public string FreeSwitchHostLocalOrLinuxBeforeSave { get; set; }
        /// <summary>First RTP port.</summary>
        public int FreeSwitchRtpStartPort { get; set; }
        /// <summary>Last RTP port.</summary>
        public int FreeSwitchRtpEndPort { get; set; }
        /// <summary>True when hole punching is on.</summary>
        public bool FreeSwitchEnableHolePunching { get; set; }
        /// <summary>Local event socket ACL entries.</summary>
        public List<ATTConfigPBX.FreeSwitch.XccAclEntry> FreeSwitchLocalAclList { get; set; }
        /// <summary>WAN event socket ACL entries.</summary>
        public List<ATTConfigPBX.FreeSwitch.XccAclEntry> FreeSwitchWanAclList { get; set; }
        /// <summary>Network trace adapters.</summary>
        public List<ushort> FreeSwitchNetworkTraceAdapterList { get; set; }
        /// <summary>The local ACL entries as the dialog field.</summary>
        public List<ATTConfigPBX.FreeSwitch.XccAclEntry> FreeSwitchLocalAcls { get => FreeSwitchLocalAclList; set => FreeSwitchLocalAclList = value; }
        /// <summary>The WAN ACL entries as the dialog field.</summary>
        public List<ATTConfigPBX.FreeSwitch.XccAclEntry> FreeSwitchWanAcls { get => FreeSwitchWanAclList; set => FreeSwitchWanAclList = value; }
        /// <summary>The trace adapters as the dialog field.</summary>
        public List<ushort> FreeSwitchNetworkTraceAdapters { get => FreeSwitchNetworkTraceAdapterList; set => FreeSwitchNetworkTraceAdapterList = value; }
        #endregion

        #region FreeSwitch gateway
        /// <summary>True when the B2BUA is on.</summary>
        public bool FreeSwitchGatewayB2BuaEnabled { get; set; }
        /// <summary>Local B2BUA address.</summary>
        public string FreeSwitchGatewayB2BuaLocalIp { get; set; }
        /// <summary>Local B2BUA port.</summary>
        public int FreeSwitchGatewayB2BuaLocalPort { get; set; }
        /// <summary>Local B2BUA address and port as "host:port".</summary>
        public string FreeSwitchGatewayB2BuaLocalBinding { get => Bind(FreeSwitchGatewayB2BuaLocalIp, FreeSwitchGatewayB2BuaLocalPort); set => (FreeSwitchGatewayB2BuaLocalIp, FreeSwitchGatewayB2BuaLocalPort) = Unbind(value); }
        /// <summary>Remote B2BUA address.</summary>
        public string FreeSwitchGatewayB2BuaRemoteIp { get; set; }
        /// <summary>Remote B2BUA port.</summary>
        public int FreeSwitchGatewayB2BuaRemotePort { get; set; }
        /// <summary>Remote B2BUA address and port as "host:port".</summary>
        public string FreeSwitchGatewayB2BuaRemoteBinding { get => Bind(FreeSwitchGatewayB2BuaRemoteIp, FreeSwitchGatewayB2BuaRemotePort); set => (FreeSwitchGatewayB2BuaRemoteIp, FreeSwitchGatewayB2BuaRemotePort) = Unbind(value); }
        /// <summary>True when the B2BUA uses the STUN server.</summary>
        public bool FreeSwitchGatewayB2BuaStunServerEnabled { get; set; }
        /// <summary>SIP protocol of the B2BUA.</summary>
        public int FreeSwitchGatewayB2BuaSipProtocol { get; set; }
        /// <summary>True when media bypass the gateway.</summary>
        public bool FreeSwitchGatewayBypassMedia { get; set; }
        /// <summary>Call center dial-in numbers per queue.</summary>
        public List<(Guid ContainerID, Guid QueueID, string CallingNumber)> FreeSwitchGatewayCallCenterDialInEntriesList { get; set; } = new List<(Guid ContainerID, Guid QueueID, string CallingNumber)>();
        /// <summary>The call center dial-in numbers as the dialog field.</summary>
        public List<(Guid ContainerID, Guid QueueID, string CallingNumber)> FreeSwitchGatewayCallCenterDialInEntries { get => FreeSwitchGatewayCallCenterDialInEntriesList; set => FreeSwitchGatewayCallCenterDialInEntriesList = value; }
        /// <summary>Conference dial-in numbers with their language.</summary>
        public List<(string CallingNumber, string Language)> FreeSwitchGatewayConferenceDialInEntriesList { get; set; } = new List<(string CallingNumber, string Language)>();
        /// <summary>The conference dial-in numbers as the dialog field.</summary>
        public List<(string CallingNumber, string Language)> FreeSwitchGatewayConferenceDialInEntries { get => FreeSwitchGatewayConferenceDialInEntriesList; set => FreeSwitchGatewayConferenceDialInEntriesList = value; }
        /// <summary>Caller id type (0 off).</summary>
        public int FreeSwitchGatewayCallerIdType { get; set; }
        /// <summary>True when conferences use in-band DTMF.</summary>
        public bool FreeSwitchGatewayConferenceUseInBandDtmf { get; set; }
        /// <summary>Dial-in prefix.</summary>
        public string FreeSwitchGatewayDialInPrefix { get; set; }
        /// <summary>Pattern that takes the number from a diversion header.</summary>
        public string FreeSwitchGatewayDiversionPattern { get; set; }
        /// <summary>Gateway address.</summary>
        public string FreeSwitchGatewayGatewayHost { get; set; }
        /// <summary>Gateway port.</summary>
        public int FreeSwitchGatewayGatewayPort { get; set; }
        /// <summary>Gateway address and port as "host:port".</summary>
        public string FreeSwitchGatewayGatewayBinding { get => Bind(FreeSwitchGatewayGatewayHost, FreeSwitchGatewayGatewayPort); set => (FreeSwitchGatewayGatewayHost, FreeSwitchGatewayGatewayPort) = Unbind(value); }
        /// <summary>Global FMC extension.</summary>
        public string FreeSwitchGatewayGlobalFmcExt { get; set; }
        /// <summary>True when conferences are permitted.</summary>
        public bool FreeSwitchGatewayIsConferencePermitted { get; set; }
        /// <summary>Local address.</summary>
        public string FreeSwitchGatewayLocalHost { get; set; }
        /// <summary>Local port.</summary>
        public int FreeSwitchGatewayLocalPort { get; set; }
        /// <summary>Local address and port as "host:port".</summary>
        public string FreeSwitchGatewayLocalBinding { get => Bind(FreeSwitchGatewayLocalHost, FreeSwitchGatewayLocalPort); set => (FreeSwitchGatewayLocalHost, FreeSwitchGatewayLocalPort) = Unbind(value); }
        /// <summary>SIP protocol (0 UDP, 1 TCP).</summary>
        public int FreeSwitchGatewaySipProtocol { get; set; }
        /// <summary>SIP gateway type.</summary>
        public ATTSipGwType FreeSwitchGatewayType { get; set; }
        /// <summary>True when the redirecting id is used.</summary>
        public bool FreeSwitchGatewayUseRedirectingId { get; set; }
        /// <summary>VoIP codecs in order of preference.</summary>
        public List<string> FreeSwitchGatewayVoipCodecList { get; set; } = new List<string>();
        /// <summary>WinDump adapter of the SIP trace.</summary>
        public int FreeSwitchGatewayTraceWinDumpInterface { get; set; }
        /// <summary>WinDump loopback adapter of the trace.</summary>
        public int FreeSwitchGatewayDumpLoopbackInterface { get; set; }
        /// <summary>True when the jitter buffer is on.</summary>
        public bool FreeSwitchGatewayEnableJitterBuffer { get; set; }
        /// <summary>True when the conference jitter buffer is on.</summary>
        public bool FreeSwitchGatewayEnableConferenceJitterBuffer { get; set; }
        /// <summary>Initial jitter buffer size.</summary>
        public int FreeSwitchGatewayJitterBufferInitialSize { get; set; }
        /// <summary>Maximal jitter buffer size.</summary>
        public int FreeSwitchGatewayJitterBufferMaxSize { get; set; }
        #endregion

        #region Alcatel, Avaya, TCP user/password, Innovaphone, BroadWorks
        /// <summary>Alcatel host.</summary>
        public string AlcatelHost { get; set; }
        /// <summary>Alcatel port.</summary>
        public int AlcatelPort { get; set; }
        /// <summary>Alcatel host and port as "host:port".</summary>
        public string AlcatelBindingHost { get => Bind(AlcatelHost, AlcatelPort); set => (AlcatelHost, AlcatelPort) = Unbind(value); }
        /// <summary>Alcatel terminal host.</summary>
        public string AlcatelTerminalHost { get; set; }
        /// <summary>Alcatel terminal port.</summary>
        public int AlcatelTerminalPort { get; set; }
        /// <summary>Alcatel terminal host and port as "host:port".</summary>
        public string AlcatelBindingTerminalHost { get => Bind(AlcatelTerminalHost, AlcatelTerminalPort); set => (AlcatelTerminalHost, AlcatelTerminalPort) = Unbind(value); }
        /// <summary>Alcatel terminal user.</summary>
        public string AlcatelTerminalUser { get; set; }
        /// <summary>Alcatel terminal password (masked shows unchanged).</summary>
        public string AlcatelTerminalPwd { get; set; } = string.Empty;
        /// <summary>Avaya host.</summary>
        public string AvayaHost { get; set; }
        /// <summary>Avaya port.</summary>
        public int AvayaPort { get; set; }
        /// <summary>Avaya host and port as "host:port".</summary>
        public string AvayaBindingHost { get => Bind(AvayaHost, AvayaPort); set => (AvayaHost, AvayaPort) = Unbind(value); }
        /// <summary>Avaya switch name.</summary>
        public string AvayaSwitchName { get; set; }
        /// <summary>Avaya user.</summary>
        public string AvayaUser { get; set; }
        /// <summary>Avaya password.</summary>
        public string AvayaPwd { get; set; } = string.Empty;
        /// <summary>Host (or domain) of a TCP user/password PBX.</summary>
        public string TCPUserPwdHost { get; set; }
        /// <summary>Port of a TCP user/password PBX.</summary>
        public int TCPUserPwdPort { get; set; }
        /// <summary>TCP host and port as "host:port".</summary>
        public string TCPUserPwdBindingHost { get => Bind(TCPUserPwdHost, TCPUserPwdPort); set => (TCPUserPwdHost, TCPUserPwdPort) = Unbind(value); }
        /// <summary>TCP user.</summary>
        public string TCPUserPwdUser { get; set; }
        /// <summary>TCP password.</summary>
        public string TCPUserPwdPwd { get; set; } = string.Empty;
        /// <summary>Innovaphone connection type.</summary>
        public int ConnectionType { get; set; }
        /// <summary>True when the general web proxy settings are overridden.</summary>
        public bool WebProxyOverrideEnabled { get; set; }
        #endregion

        #region Cisco, TelesC5
        /// <summary>Cisco AXL host.</summary>
        public string CiscoAXLHost { get; set; }
        /// <summary>True when AXL uses SSL.</summary>
        public bool CiscoAXLSSL { get; set; }
        /// <summary>Cisco AXL user.</summary>
        public string CiscoAXLUser { get; set; }
        /// <summary>Cisco AXL password.</summary>
        public string CiscoAXLPwd { get; set; } = string.Empty;
        /// <summary>True when the local SIP address is a custom text.</summary>
        public bool CiscoIsSIPLocalCustom { get; set; }
        /// <summary>Custom local SIP address.</summary>
        public string CiscoSIPLocalCustom { get; set; }
        /// <summary>Local SIP host.</summary>
        public string CiscoSIPLocalHost { get; set; }
        /// <summary>Local SIP port; 0 unset.</summary>
        public int CiscoSIPLocalPort { get; set; }
        /// <summary>Local SIP host and port as "host:port".</summary>
        public string CiscoBindingSIPLocal { get => Bind(CiscoSIPLocalHost, CiscoSIPLocalPort); set => (CiscoSIPLocalHost, CiscoSIPLocalPort) = Unbind(value); }
        /// <summary>True when the SIP proxy is a custom text.</summary>
        public bool CiscoIsSIPProxyCustom { get; set; }
        /// <summary>Custom SIP proxy.</summary>
        public string CiscoSIPProxyCustom { get; set; }
        /// <summary>SIP proxy host.</summary>
        public string CiscoSIPProxyHost { get; set; }
        /// <summary>SIP proxy port; 0 unset.</summary>
        public int CiscoSIPProxyPort { get; set; }
        /// <summary>SIP proxy host and port as "host:port".</summary>
        public string CiscoBindingSIPProxy { get => Bind(CiscoSIPProxyHost, CiscoSIPProxyPort); set => (CiscoSIPProxyHost, CiscoSIPProxyPort) = Unbind(value); }
        /// <summary>True when the local SIP address is a custom text.</summary>
        public bool TelesC5IsSIPLocalCustom { get; set; }
        /// <summary>Custom local SIP address.</summary>
        public string TelesC5SIPLocalCustom { get; set; }
        /// <summary>Local SIP host.</summary>
        public string TelesC5SIPLocalHost { get; set; }
        /// <summary>Local SIP port; 0 unset.</summary>
        public int TelesC5SIPLocalPort { get; set; }
        /// <summary>Local SIP host and port as "host:port".</summary>
        public string TelesC5BindingSIPLocal { get => Bind(TelesC5SIPLocalHost, TelesC5SIPLocalPort); set => (TelesC5SIPLocalHost, TelesC5SIPLocalPort) = Unbind(value); }
        /// <summary>True when the SIP proxy is a custom text.</summary>
        public bool TelesC5IsSIPProxyCustom { get; set; }
        /// <summary>Custom SIP proxy.</summary>
        public string TelesC5SIPProxyCustom { get; set; }
        /// <summary>SIP proxy host.</summary>
        public string TelesC5SIPProxyHost { get; set; }
        /// <summary>SIP proxy port; 0 unset.</summary>
        public int TelesC5SIPProxyPort { get; set; }
        /// <summary>SIP proxy host and port as "host:port".</summary>
        public string TelesC5BindingSIPProxy { get => Bind(TelesC5SIPProxyHost, TelesC5SIPProxyPort); set => (TelesC5SIPProxyHost, TelesC5SIPProxyPort) = Unbind(value); }
        /// <summary>True when the SIP proxy is reached securely.</summary>
        public bool TelesC5SIPProxySecure { get; set; }
        /// <summary>SIP authentication user.</summary>
        public string TelesC5SIPAuthenticateUser { get; set; }
        /// <summary>SIP authentication password.</summary>
        public string TelesC5SIPAuthenticatePwd { get; set; } = string.Empty;
        #endregion

        #region MXP
        /// <summary>True when clients connect over the proxy.</summary>
        public bool MXPConnectionOverProxy { get; set; }
        /// <summary>True when clients connect to the server directly.</summary>
        public bool MXPConnectionOverServer { get; set; }
        /// <summary>Proxy address.</summary>
        public string MXPHostIPAddressProxy { get; set; } = string.Empty;
        /// <summary>Proxy port.</summary>
        public int MXPPortProxy { get; set; }
        /// <summary>Proxy address and port as "host:port".</summary>
        public string MXPBindingProxy { get => Bind(MXPHostIPAddressProxy, MXPPortProxy); set => (MXPHostIPAddressProxy, MXPPortProxy) = Unbind(value); }
        /// <summary>Address the proxy reaches the PBX at.</summary>
        public string MXPHostIPAddressPBXToProxy { get; set; }
        /// <summary>Port the proxy reaches the PBX at.</summary>
        public int MXPPortPBXToProxy { get; set; }
        /// <summary>PBX-to-proxy address and port as "host:port".</summary>
        public string MXPBindingPBXToProxy { get => Bind(MXPHostIPAddressPBXToProxy, MXPPortPBXToProxy); set => (MXPHostIPAddressPBXToProxy, MXPPortPBXToProxy) = Unbind(value); }
        /// <summary>Client download URL.</summary>
        public string MXPCertClientDownload { get; set; }
        /// <summary>Client download kind.</summary>
        public MXPCertClientDownloadTypes MXPCertClientDownloadType { get; set; }
        /// <summary>Crypto version of new certificates.</summary>
        public int MXPCertCryptoVersion { get; set; }
        /// <summary>Lowest accepted crypto version.</summary>
        public int MXPMinCryptoVersion { get; set; }
        /// <summary>Days a certificate stays valid.</summary>
        public int MXPCertExpirationDays { get; set; }
        /// <summary>Provider information in the certificate.</summary>
        public string MXPCertProviderInfo { get; set; }
        /// <summary>Address clients use over mobile networks.</summary>
        public string MXPCertUMTSConnect { get; set; }
        /// <summary>Port clients use over mobile networks.</summary>
        public int MXPCertUMTSPort { get; set; }
        /// <summary>Mobile network address and port as "host:port".</summary>
        public string MXPCertUMTSBinding { get => Bind(MXPCertUMTSConnect, MXPCertUMTSPort); set => (MXPCertUMTSConnect, MXPCertUMTSPort) = Unbind(value); }
        /// <summary>Address clients use over WLAN.</summary>
        public string MXPCertWLANConnect { get; set; }
        /// <summary>Port clients use over WLAN.</summary>
        public int MXPCertWLANPort { get; set; }
        /// <summary>WLAN address and port as "host:port".</summary>
        public string MXPCertWLANBinding { get => Bind(MXPCertWLANConnect, MXPCertWLANPort); set => (MXPCertWLANConnect, MXPCertWLANPort) = Unbind(value); }
        /// <summary>URL of the smartphone web client.</summary>
        public string MXPUCWebSmartphoneURL { get; set; }
        #endregion

        private static string Bind(string a_host, int a_port)
        {
            return string.IsNullOrEmpty(a_host) && a_port == 0 ? string.Empty : a_host + ":" + a_port;
        }

        private static (string, int) Unbind(string a_binding)
        {
            string l_value = a_binding ?? string.Empty;
            int l_colon = l_value.LastIndexOf(':');
            if (l_colon < 0)
            {
                return (l_value.Trim(), 0);
            }
            int.TryParse(l_value.Substring(l_colon + 1), out int l_port);
            return (l_value.Substring(0, l_colon).Trim(), l_port);
        }
    }
}
