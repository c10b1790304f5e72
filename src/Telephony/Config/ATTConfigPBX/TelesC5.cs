namespace CALBEREL.Atlas.Telephony.Config.ATTConfigPBX
{
    /// <summary>
    /// Settings of a Teles C5 system: SIP authentication and the local and proxy SIP endpoints.
    /// </summary>
    public class TelesC5 : ATTConfigPBXBase
    {
        private static readonly string[] s_keys = { "SIPAuthenticateUser", "SIPAuthenticatePwd", "SIPLocalCustom", "SIPLocalHost", "SIPLocalPort", "SIPProxyCustom", "SIPProxyHost", "SIPProxyPort", "SIPProxySecure" };

        /// <summary>
        /// Wraps the settings of the PBX.
        /// </summary>
        public TelesC5(ATTPBXObjectSerial a_pbx)
            : base(a_pbx, s_keys)
        {
        }

        /// <summary>SIP user.</summary>
        public string SIPAuthenticateUser { get => GetString("SIPAuthenticateUser"); set => SetString("SIPAuthenticateUser", value); }

        /// <summary>SIP password.</summary>
        public string SIPAuthenticatePwd { get => GetString("SIPAuthenticatePwd"); set => SetString("SIPAuthenticatePwd", value); }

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

        /// <summary>SIP to the proxy over TLS.</summary>
        public bool SIPProxySecure { get => GetBool("SIPProxySecure", false); set => SetBool("SIPProxySecure", value); }

        /// <summary>A custom local SIP endpoint is set.</summary>
        public bool IsSIPLocalCustom => SIPLocalCustom.Length > 0;

        /// <summary>A custom SIP proxy is set.</summary>
        public bool IsSIPProxyCustom => SIPProxyCustom.Length > 0;
    }
}
