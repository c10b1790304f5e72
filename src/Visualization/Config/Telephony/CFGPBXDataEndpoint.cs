namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Host and port of a listed PBX endpoint.</summary>
    public class CFGPBXDataEndpoint
    {
        /// <summary>Endpoint with host, port and whether it is in use.</summary>
        public CFGPBXDataEndpoint(string a_host, string a_port, bool a_enabled)
        {
            Host = a_host;
            Port = a_port;
            Enabled = a_enabled;
        }

        /// <summary>Host.</summary>
        public string Host { get; set; }
        /// <summary>Port as text.</summary>
        public string Port { get; set; }
        /// <summary>True when the endpoint is in use.</summary>
        public bool Enabled { get; set; }
    }
}
