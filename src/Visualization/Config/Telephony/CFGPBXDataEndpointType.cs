namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Kinds of endpoint a listed PBX shows.</summary>
    public enum CFGPBXDataEndpointType
    {
        /// <summary>Local gateway endpoint (the host and port of any other PBX).</summary>
        FreeSwitchGwLocal,
        /// <summary>Remote gateway endpoint.</summary>
        FreeSwitchGwRemote,
        /// <summary>Local B2BUA endpoint.</summary>
        FreeSwitchB2BuaLocal,
        /// <summary>Remote B2BUA endpoint.</summary>
        FreeSwitchB2BuaRemote
    }
}
