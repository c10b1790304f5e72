namespace CALBEREL.Atlas.Telephony.Config.ATTConfigPBX
{
    /// <summary>
    /// Settings of a Cisco call manager: AXL access and the local and proxy SIP endpoints.
    /// </summary>
    public class Cisco : ATTConfigPBXBase
    {
        private static readonly string[] s_keys = { "AXLHost", "AXLSSL", "AXLUser", "AXLPwd", "SIPLocalCustom", "SIPLocalHost", "SIPLocalPort", "SIPProxyCustom", "SIPProxyHost", "SIPProxyPort" };

        /// <summary>
        /// Wraps the settings of the PBX.
        /// </summary>
        public Cisco(ATTPBXObjectSerial a_pbx)
            : base(a_pbx, s_keys)
        {
        }

        /// <summary>Host of the AXL service.</summary>
        public string AXLHost { get => GetString("AXLHost"); set => SetString("AXLHost", value); }

        /// <summary>AXL over TLS.</summary>
        public bool AXLSSL { get => GetBool("AXLSSL", false); set => SetBool("AXLSSL", value); }

        /// <summary>AXL user.</summary>
        public string AXLUser { get => GetString("AXLUser"); set => SetString("AXLUser", value); }

        /// <summary>AXL password.</summary>
        public string AXLPwd { get => GetString("AXLPwd"); set => SetString("AXLPwd", value); }

        /// <summary>Custom local SIP endpoint; empty when host and port are used.</summary>
        public string SIPLocalCustom { get => GetString("SIPLocalCustom"); set => SetString("SIPLocalCustom", value); }

        /// <summary>Local SIP host.</summary>
        public string SIPLocalHost { get => GetString("SIPLocalHost"); set => SetString("SIPLocalHost", value); }

        /// <summary>Local SIP port; empty when unset.</summary>
        public string SIPLocalPort { get => GetString("SIPLocalPort"); set => SetString("SIPLocalPort", value); }

        /// <summary>Custom SIP proxy; empty when host and port are used.</summary>
        public string SIPProxyCustom { get => GetString("SIPProxyCustom"); set => SetString("SIPProxyCustom", value); }

        /// <summary>SIP proxy host.</summary>
        public string SIPProxyHost { get => GetString("SIPProxyHost"); set => SetString("SIPProxyHost", value); }

        /// <summary>SIP proxy port; empty when unset.</summary>
        public string SIPProxyPort { get => GetString("SIPProxyPort"); set => SetString("SIPProxyPort", value); }

        /// <summary>A custom local SIP endpoint is set.</summary>
        public bool IsSIPLocalCustom => SIPLocalCustom.Length > 0;

        /// <summary>A custom SIP proxy is set.</summary>
        public bool IsSIPProxyCustom => SIPProxyCustom.Length > 0;
    }
}
