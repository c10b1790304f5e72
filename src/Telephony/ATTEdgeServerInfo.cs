namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// What an edge server check found.
    /// </summary>
    public class ATTEdgeServerInfo
    {
        /// <summary>True when the edge server cannot be reached.</summary>
        public bool IsError { get; set; }

        /// <summary>True when it answers but something is amiss.</summary>
        public bool IsWarning { get; set; }

        /// <summary>The version of the MXP PBX assembly it runs; empty when not reached.</summary>
        public string MXPPbxAssemblyVersion { get; set; }
    }
}
