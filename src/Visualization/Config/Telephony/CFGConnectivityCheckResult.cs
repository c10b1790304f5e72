namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Result of a PBX connection test.</summary>
    public class CFGConnectivityCheckResult : ATVisualParamObject
    {
        /// <summary>The PBX parameters as tested.</summary>
        public CFGPBXParam CfgPbxParam { get; set; }
        /// <summary>Message of the test.</summary>
        public string Message { get; set; }
    }
}
