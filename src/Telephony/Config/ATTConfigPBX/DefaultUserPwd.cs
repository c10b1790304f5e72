namespace CALBEREL.Atlas.Telephony.Config.ATTConfigPBX
{
    /// <summary>
    /// Settings of a PBX reached at host and port (the PBX's) with a login.
    /// </summary>
    public class DefaultUserPwd : ATTConfigPBXBase
    {
        private static readonly string[] s_keys = { "User", "Pwd" };

        /// <summary>
        /// Wraps the settings of the PBX.
        /// </summary>
        public DefaultUserPwd(ATTPBXObjectSerial a_pbx)
            : base(a_pbx, s_keys)
        {
        }

        /// <summary>Host (the PBX's host).</summary>
        public string HostIPAddress { get => SerialHost; set => SerialHost = value; }

        /// <summary>Port (the PBX's port).</summary>
        public int Port { get => SerialPort; set => SerialPort = value; }

        /// <summary>Login user.</summary>
        public string User { get => GetString("User"); set => SetString("User", value); }

        /// <summary>Login password.</summary>
        public string Pwd { get => GetString("Pwd"); set => SetString("Pwd", value); }
    }
}
