namespace CALBEREL.Atlas.Telephony.Config.ATTConfigPBX
{
    /// <summary>
    /// Settings of a mobile PBX: local (server), proxy and public addresses and certificate settings; the local address and port are the PBX's.
    /// </summary>
    public class MXP : ATTConfigPBXBase
    {
        private static readonly string[] s_keys = { "ProxyIPAddress", "PublicIPAddress", "CertClientDownload", "CertProviderInfo", "CertUMTSConnect", "CertWLANConnect", "MXPWebLauncherURL", "ProxyPort", "PublicPort", "CertExpirationDays", "CertUMTSPort", "CertWLANPort", "CertCryptoVersion", "MinCryptoVersion" };

        /// <summary>
        /// Wraps the settings of the PBX.
        /// </summary>
        public MXP(ATTPBXObjectSerial a_pbx)
            : base(a_pbx, s_keys)
        {
        }

        /// <summary>Address the server offers (the PBX's host).</summary>
        public string LocalIPAddress { get => SerialHost; set => SerialHost = value; }

        /// <summary>Port the server offers (the PBX's port).</summary>
        public int LocalPort { get => SerialPort; set => SerialPort = value; }

        /// <summary>Address of the proxy; empty for none.</summary>
        public string ProxyIPAddress { get => GetString("ProxyIPAddress"); set => SetString("ProxyIPAddress", value); }

        /// <summary>Address the proxy reaches the PBX at.</summary>
        public string PublicIPAddress { get => GetString("PublicIPAddress"); set => SetString("PublicIPAddress", value); }

        /// <summary>URL of the client download; empty for none.</summary>
        public string CertClientDownload { get => GetString("CertClientDownload"); set => SetString("CertClientDownload", value); }

        /// <summary>Provider text of the certificates.</summary>
        public string CertProviderInfo { get => GetString("CertProviderInfo"); set => SetString("CertProviderInfo", value); }

        /// <summary>Host clients use over mobile data.</summary>
        public string CertUMTSConnect { get => GetString("CertUMTSConnect"); set => SetString("CertUMTSConnect", value); }

        /// <summary>Host clients use over WLAN.</summary>
        public string CertWLANConnect { get => GetString("CertWLANConnect"); set => SetString("CertWLANConnect", value); }

        /// <summary>URL of the web launcher.</summary>
        public string MXPWebLauncherURL { get => GetString("MXPWebLauncherURL"); set => SetString("MXPWebLauncherURL", value); }

        /// <summary>Port of the proxy.</summary>
        public int ProxyPort { get => GetInt("ProxyPort", 0); set => SetInt("ProxyPort", value); }

        /// <summary>Port the proxy reaches the PBX at.</summary>
        public int PublicPort { get => GetInt("PublicPort", 0); set => SetInt("PublicPort", value); }

        /// <summary>Days an activation stays valid.</summary>
        public int CertExpirationDays { get => GetInt("CertExpirationDays", 30); set => SetInt("CertExpirationDays", value); }

        /// <summary>Port clients use over mobile data.</summary>
        public int CertUMTSPort { get => GetInt("CertUMTSPort", 0); set => SetInt("CertUMTSPort", value); }

        /// <summary>Port clients use over WLAN.</summary>
        public int CertWLANPort { get => GetInt("CertWLANPort", 0); set => SetInt("CertWLANPort", value); }

        /// <summary>Crypto version of new certificates.</summary>
        public int CertCryptoVersion { get => GetInt("CertCryptoVersion", 0); set => SetInt("CertCryptoVersion", value); }

        /// <summary>Lowest crypto version accepted.</summary>
        public int MinCryptoVersion { get => GetInt("MinCryptoVersion", 0); set => SetInt("MinCryptoVersion", value); }
    }
}
