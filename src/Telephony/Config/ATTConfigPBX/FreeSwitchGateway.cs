using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.Telephony.Config.ATTConfigPBX
{
    /// <summary>
    /// Settings of a softswitch gateway to a SIP provider or PBX.
    /// </summary>
    public class FreeSwitchGateway : ATTConfigPBXBase
    {
        private static readonly string[] s_keys = { "B2BuaEnabled", "B2BuaStunEnabled", "BypassMedia", "ConferenceUseInBandDtmf", "IsConferencePermitted", "UseRedirectingId", "EnableJitterBuffer", "EnableConferenceJitterBuffer", "B2BuaLocalIp", "B2BuaRemoteIp", "XccGatewayInPrefix", "XccDiversionPattern", "GatewayName", "GatewayIPAddress", "GlobalFmcExt", "LocalIPAddress", "B2BuaLocalPort", "B2BuaRemotePort", "B2BuaSipProtocol", "CallerIdType", "GatewayPort", "GatewayType", "LocalPort", "SipProtocol", "GwTraceWinDumpInterface", "GwTraceWinDumpLoopbackInterface", "JitterBufferInitialSize", "JitterBufferMaxSize", "CallCenterDialInEntries", "ConferenceDialInEntries", "SortedVoipCodecs" };

        /// <summary>
        /// Wraps the settings of the PBX.
        /// </summary>
        public FreeSwitchGateway(ATTPBXObjectSerial a_pbx)
            : base(a_pbx, s_keys)
        {
        }

        /// <summary>Back-to-back user agent in use.</summary>
        public bool B2BuaEnabled { get => GetBool("B2BuaEnabled", false); set => SetBool("B2BuaEnabled", value); }

        /// <summary>STUN for the back-to-back user agent.</summary>
        public bool B2BuaStunEnabled { get => GetBool("B2BuaStunEnabled", false); set => SetBool("B2BuaStunEnabled", value); }

        /// <summary>Media flows directly between the endpoints.</summary>
        public bool BypassMedia { get => GetBool("BypassMedia", false); set => SetBool("BypassMedia", value); }

        /// <summary>Conferences detect in-band DTMF.</summary>
        public bool ConferenceUseInBandDtmf { get => GetBool("ConferenceUseInBandDtmf", false); set => SetBool("ConferenceUseInBandDtmf", value); }

        /// <summary>Conferences may use the gateway.</summary>
        public bool IsConferencePermitted { get => GetBool("IsConferencePermitted", false); set => SetBool("IsConferencePermitted", value); }

        /// <summary>Redirecting number is sent as caller id.</summary>
        public bool UseRedirectingId { get => GetBool("UseRedirectingId", false); set => SetBool("UseRedirectingId", value); }

        /// <summary>Jitter buffer for calls.</summary>
        public bool EnableJitterBuffer { get => GetBool("EnableJitterBuffer", false); set => SetBool("EnableJitterBuffer", value); }

        /// <summary>Jitter buffer for conferences.</summary>
        public bool EnableConferenceJitterBuffer { get => GetBool("EnableConferenceJitterBuffer", false); set => SetBool("EnableConferenceJitterBuffer", value); }

        /// <summary>Local address of the back-to-back user agent.</summary>
        public string B2BuaLocalIp { get => GetString("B2BuaLocalIp"); set => SetString("B2BuaLocalIp", value); }

        /// <summary>Remote address of the back-to-back user agent.</summary>
        public string B2BuaRemoteIp { get => GetString("B2BuaRemoteIp"); set => SetString("B2BuaRemoteIp", value); }

        /// <summary>Prefix of incoming calls.</summary>
        public string DialInPrefix { get => GetString("XccGatewayInPrefix"); set => SetString("XccGatewayInPrefix", value); }

        /// <summary>Pattern that takes the number from a diversion header.</summary>
        public string DiversionPattern { get => GetString("XccDiversionPattern"); set => SetString("XccDiversionPattern", value); }

        /// <summary>Name of the gateway.</summary>
        public string GatewayName { get => GetString("GatewayName"); set => SetString("GatewayName", value); }

        /// <summary>Address of the remote side.</summary>
        public string GatewayIPAddress { get => GetString("GatewayIPAddress"); set => SetString("GatewayIPAddress", value); }

        /// <summary>Extension of the any-device service.</summary>
        public string GlobalFmcExt { get => GetString("GlobalFmcExt"); set => SetString("GlobalFmcExt", value); }

        /// <summary>Local address of the gateway.</summary>
        public string LocalIPAddress { get => GetString("LocalIPAddress"); set => SetString("LocalIPAddress", value); }

        /// <summary>Local port of the back-to-back user agent.</summary>
        public int B2BuaLocalPort { get => GetInt("B2BuaLocalPort", 5080); set => SetInt("B2BuaLocalPort", value); }

        /// <summary>Remote port of the back-to-back user agent.</summary>
        public int B2BuaRemotePort { get => GetInt("B2BuaRemotePort", 5060); set => SetInt("B2BuaRemotePort", value); }

        /// <summary>SIP transport of the back-to-back user agent.</summary>
        public int B2BuaSipProtocol { get => GetInt("B2BuaSipProtocol", 0); set => SetInt("B2BuaSipProtocol", value); }

        /// <summary>How the caller id is sent.</summary>
        public int CallerIdType { get => GetInt("CallerIdType", 0); set => SetInt("CallerIdType", value); }

        /// <summary>Port of the remote side.</summary>
        public int GatewayPort { get => GetInt("GatewayPort", 5060); set => SetInt("GatewayPort", value); }

        /// <summary>Kind of remote side (ATTSipGwType).</summary>
        public int GatewayType { get => GetInt("GatewayType", 0); set => SetInt("GatewayType", value); }

        /// <summary>Local port of the gateway.</summary>
        public int LocalPort { get => GetInt("LocalPort", 5060); set => SetInt("LocalPort", value); }

        /// <summary>SIP transport.</summary>
        public int SipProtocol { get => GetInt("SipProtocol", 0); set => SetInt("SipProtocol", value); }

        /// <summary>Adapter traced; 0 for the default.</summary>
        public int GwTraceWinDumpInterface { get => GetInt("GwTraceWinDumpInterface", 0); set => SetInt("GwTraceWinDumpInterface", value); }

        /// <summary>Loopback adapter traced; 0 for the default.</summary>
        public int GwTraceWinDumpLoopbackInterface { get => GetInt("GwTraceWinDumpLoopbackInterface", 0); set => SetInt("GwTraceWinDumpLoopbackInterface", value); }

        /// <summary>Initial jitter buffer size in ms.</summary>
        public int JitterBufferInitialSize { get => GetInt("JitterBufferInitialSize", 60); set => SetInt("JitterBufferInitialSize", value); }

        /// <summary>Maximal jitter buffer size in ms.</summary>
        public int JitterBufferMaxSize { get => GetInt("JitterBufferMaxSize", 200); set => SetInt("JitterBufferMaxSize", value); }

        /// <summary>Numbers that reach call center queues.</summary>
        public List<(Guid ContainerID, Guid QueueID, string CallingNumber)> CallCenterDialInEntries { get => GetList<(Guid ContainerID, Guid QueueID, string CallingNumber)>("CallCenterDialInEntries"); set => SetList("CallCenterDialInEntries", value); }

        /// <summary>Numbers that reach the conference service.</summary>
        public List<(string CallingNumber, string Language)> ConferenceDialInEntries { get => GetList<(string CallingNumber, string Language)>("ConferenceDialInEntries"); set => SetList("ConferenceDialInEntries", value); }

        /// <summary>Codecs in order of preference.</summary>
        public List<string> SortedVoipCodecs { get => GetList<string>("SortedVoipCodecs"); set => SetList("SortedVoipCodecs", value); }
    }
}
