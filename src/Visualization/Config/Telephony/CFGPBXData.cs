using System.Collections.Generic;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Data of a listed PBX (PBX list or CTI log list).</summary>
    public class CFGPBXData
    {
        /// <summary>Entry of the CTI log list.</summary>
        public CFGPBXData(string a_name, string a_logPath, string a_logMode)
        {
            Name = a_name;
            LogPath = a_logPath;
            LogMode = a_logMode;
        }

        /// <summary>Entry of the PBX list.</summary>
        public CFGPBXData(string a_name, CFGPBXType a_type, Dictionary<CFGPBXDataEndpointType, CFGPBXDataEndpoint> a_endpoints, string a_dialParamName, ATGuid a_dialParamGuid)
        {
            Name = a_name;
            Type = a_type;
            Endpoints = a_endpoints;
            DialParamName = a_dialParamName;
            DialParamGuid = a_dialParamGuid;
        }

        /// <summary>Name of the PBX.</summary>
        public string Name { get; set; }
        /// <summary>Log path of the PBX.</summary>
        public string LogPath { get; set; }
        /// <summary>Log mode as text.</summary>
        public string LogMode { get; set; }
        /// <summary>Type information.</summary>
        public CFGPBXType Type { get; set; }
        /// <summary>Endpoints by kind.</summary>
        public Dictionary<CFGPBXDataEndpointType, CFGPBXDataEndpoint> Endpoints { get; set; }
        /// <summary>Name of the dial parameters.</summary>
        public string DialParamName { get; set; }
        /// <summary>Guid of the dial parameters.</summary>
        public ATGuid DialParamGuid { get; set; }
        /// <summary>Current state; set by the state refresh.</summary>
        public CFGTelPBXStateInfo StateInfo { get; set; }
    }
}
