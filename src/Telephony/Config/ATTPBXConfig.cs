namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// Configuration family of a PBX type: selects the var-config wrapper that edits it. Pairs of
    /// names used by the read and the write path share one value.
    /// </summary>
    public enum ATTPBXConfig
    {
        None = 0,
        Unknown = 0,
        Alcatel = 1,
        AlcateOXE = 1,
        Avaya = 2,
        AvayaDMCC = 2,
        BroadWorks = 3,
        Broadsoft = 3,
        Cisco = 4,
        DefaultTR87 = 5,
        DefaultUserPwd = 6,
        ObserverLAN = 6,
        FreeSwitch = 7,
        FreeSwitchGateway = 8,
        Innovaphone = 9,
        MXP = 10,
        NoPBXFreeSwitch = 11,
        SipGateway = 12,
        TelesC5 = 13,
    }
}
