namespace CALBEREL.Atlas.Telephony.Config.ATTConfigPBX
{
    /// <summary>
    /// Settings of a BroadWorks system: login and web proxy use.
    /// </summary>
    public class BroadsoftDLAN : ATTConfigPBXBase
    {
        private static readonly string[] s_keys = { "User", "Pwd", "WebProxyOverrideEnabled" };

        /// <summary>
        /// Wraps the settings of the PBX.
        /// </summary>
        public BroadsoftDLAN(ATTPBXObjectSerial a_pbx)
            : base(a_pbx, s_keys)
        {
        }

        /// <summary>Login user.</summary>
        public string User { get => GetString("User"); set => SetString("User", value); }

        /// <summary>Login password.</summary>
        public string Pwd { get => GetString("Pwd"); set => SetString("Pwd", value); }

        /// <summary>The PBX uses its own web proxy settings.</summary>
        public bool IsWebProxyOverrideEnabled { get => GetBool("WebProxyOverrideEnabled", false); set => SetBool("WebProxyOverrideEnabled", value); }
    }
}
