namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// The web proxy to reach the certificate server through.
    /// </summary>
    public class CFGMobileControlConfigurationActionParam_WebProxySettings
    {
        /// <summary>True: use the values here instead of the general web proxy settings.</summary>
        public bool OverrideGeneralSettings { get; set; }

        /// <summary>The proxy host; empty for none.</summary>
        public string Host { get; set; } = string.Empty;

        /// <summary>The proxy port.</summary>
        public int Port { get; set; }

        /// <summary>True when the proxy needs authentication.</summary>
        public bool AuthenticationEnabled { get; set; }

        /// <summary>The authentication scheme, e.g. Basic.</summary>
        public string AuthenticationMode { get; set; } = string.Empty;

        /// <summary>The proxy user.</summary>
        public string AuthenticationUsername { get; set; } = string.Empty;

        /// <summary>The proxy password.</summary>
        public string AuthenticationPassword { get; set; } = string.Empty;
    }
}
