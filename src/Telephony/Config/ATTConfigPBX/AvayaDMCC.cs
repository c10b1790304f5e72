namespace CALBEREL.Atlas.Telephony.Config.ATTConfigPBX
{
    /// <summary>
    /// Settings of an Avaya system over DMCC: host and port (the PBX's), switch name and login.
    /// </summary>
    public class AvayaDMCC : ATTConfigPBXBase
    {
        private static readonly string[] s_keys = { "AvayaSwitchName", "AvayaUser", "AvayaPwd" };

        /// <summary>
        /// Wraps the settings of the PBX.
        /// </summary>
        public AvayaDMCC(ATTPBXObjectSerial a_pbx)
            : base(a_pbx, s_keys)
        {
        }

        /// <summary>DMCC host (the PBX's host).</summary>
        public string HostIPAddress { get => SerialHost; set => SerialHost = value; }

        /// <summary>DMCC port (the PBX's port).</summary>
        public int Port { get => SerialPort; set => SerialPort = value; }

        /// <summary>Name of the switch.</summary>
        public string AvayaSwitchName { get => GetString("AvayaSwitchName"); set => SetString("AvayaSwitchName", value); }

        /// <summary>Login user.</summary>
        public string AvayaUser { get => GetString("AvayaUser"); set => SetString("AvayaUser", value); }

        /// <summary>Login password.</summary>
        public string AvayaPwd { get => GetString("AvayaPwd"); set => SetString("AvayaPwd", value); }
    }
}
