namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// Type of a PBX connection. Several names stand for the same value where the code uses
    /// different names for one system.
    /// </summary>
    public enum ATTPBXType
    {
        Unknown = 0,
        Any = 0,
        None = 0,
        TAPI = 1,
        LSCAPI = 2,
        IP = 3,
        Alcatel = 4,
        Avaya = 5,
        BroadWorks = 6,
        Cisco = 7,
        Innovaphone = 8,
        OpenStage = 9,
        OpenScape = 10,
        OpenScapeOffice = 11,
        TelesC5 = 12,
        SipGateway = 13,
        ObserverLAN = 14,
        TR87 = 15,
        AVMFritzBox = 16,
        MA_CLIENT = 17,
        TCM_PAP = 18,
        PBX_CONTEXT_CT50 = 20,
        PBX_TYPE_CONTEXTALL = 21,
        PBX_TYPE_ELION_CONTEXT = 22,
        ConfigFreeSwitch = 23,
        XPCC = 23,
        FreeSwitch = 23,
        FreeSwitchLine = 24,
        FreeSwitchXcc = 25,
        FreeSwitchInternal = 25,
        FreeSwitchGateway = 26,
        MACSFreeSwitchPrimaryBackup = 26,
        MXP = 27,
        Mobile = 27,
        ConfigSSM = 27,
    }

    /// <summary>
    /// PBX type numbers as int constants, for comparisons with int type fields.
    /// </summary>
    public static class ATTPBXTypes
    {
        /// <summary>The internal softswitch (extension system).</summary>
        public const int EXTENSION = (int)ATTPBXType.FreeSwitch;
        /// <summary>Innovaphone systems.</summary>
        public const int INNOVAPHONE_HICOMOSE = (int)ATTPBXType.Innovaphone;
        /// <summary>Cisco call manager.</summary>
        public const int CISCO_CUCM = (int)ATTPBXType.Cisco;
    }
}
