namespace CALBEREL.Atlas.Telephony.Config.ATTConfigPBX
{
    /// <summary>
    /// Settings of an Innovaphone system: connection type, domain and port (the PBX's), login and web proxy use.
    /// </summary>
    public class Innovaphone : ATTConfigPBXBase
    {
        private static readonly string[] s_keys = { "ConnectionType", "User", "Pwd", "WebProxyOverrideEnabled" };

        /// <summary>
        /// Wraps the settings of the PBX.
        /// </summary>
        public Innovaphone(ATTPBXObjectSerial a_pbx)
            : base(a_pbx, s_keys)
        {
        }

        /// <summary>How the PBX is connected.</summary>
        public int ConnectionType { get => GetInt("ConnectionType", 0); set => SetInt("ConnectionType", value); }

        /// <summary>Domain of the PBX (the PBX's host).</summary>
        public string Domain { get => SerialHost; set => SerialHost = value; }

        /// <summary>Port of the PBX (the PBX's port).</summary>
        public int Port { get => SerialPort; set => SerialPort = value; }

        /// <summary>Login user.</summary>
        public string User { get => GetString("User"); set => SetString("User", value); }

        /// <summary>Login password.</summary>
        public string Pwd { get => GetString("Pwd"); set => SetString("Pwd", value); }

        /// <summary>The PBX uses its own web proxy settings.</summary>
        public bool IsWebProxyOverrideEnabled { get => GetBool("WebProxyOverrideEnabled", false); set => SetBool("WebProxyOverrideEnabled", value); }
    }
}
