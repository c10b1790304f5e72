namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>
    /// Parameter of the MXP proxy (edge server) check.
    /// </summary>
    public class CFGPBXMXPCheckProxyParam : ATVisualParamObject
    {
        /// <summary>The edge server's host.</summary>
        public string HostIPAddress { get; set; } = string.Empty;

        /// <summary>The edge server's port.</summary>
        public int Port { get; set; }

        /// <summary>True when it cannot be reached.</summary>
        public bool IsError { get; set; }

        /// <summary>True when it answers but something is amiss.</summary>
        public bool IsWarning { get; set; }

        /// <summary>The version of its MXP PBX assembly.</summary>
        public string MXPPbxAssemblyVersion { get; set; } = string.Empty;
    }
}
