namespace CALBEREL.Atlas.Telephony.Config.ATTConfigPBX
{
    /// <summary>
    /// Settings of an Alcatel OXE: CTI host and port (the PBX's) and the terminal access.
    /// </summary>
    public class AlcateOXE : ATTConfigPBXBase
    {
        private static readonly string[] s_keys = { "TerminalHost", "TerminalPort", "TerminalUser", "TerminalPwd" };

        /// <summary>
        /// Wraps the settings of the PBX.
        /// </summary>
        public AlcateOXE(ATTPBXObjectSerial a_pbx)
            : base(a_pbx, s_keys)
        {
        }

        /// <summary>CTI host (the PBX's host).</summary>
        public string HostIPAddress { get => SerialHost; set => SerialHost = value; }

        /// <summary>CTI port (the PBX's port).</summary>
        public int Port { get => SerialPort; set => SerialPort = value; }

        /// <summary>Host of the terminal access.</summary>
        public string TerminalHost { get => GetString("TerminalHost"); set => SetString("TerminalHost", value); }

        /// <summary>Port of the terminal access.</summary>
        public int TerminalPort { get => GetInt("TerminalPort", 0); set => SetInt("TerminalPort", value); }

        /// <summary>User of the terminal access.</summary>
        public string TerminalUser { get => GetString("TerminalUser"); set => SetString("TerminalUser", value); }

        /// <summary>Password of the terminal access.</summary>
        public string TerminalPwd { get => GetString("TerminalPwd"); set => SetString("TerminalPwd", value); }
    }
}
