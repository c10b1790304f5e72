using CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Parameter object of the PBX diagnostic: state text and restart.</summary>
    public class CFGPBXDiagnosticParam : ATVisualParamObject
    {
        /// <summary>Diagnostic of the named PBX.</summary>
        public CFGPBXDiagnosticParam(string a_pbxName, ATTPBXType a_pbxType, string a_statusDescription)
        {
            PbxName = a_pbxName;
            PbxType = a_pbxType;
            StatusDescription = a_statusDescription;
        }

        /// <summary>Name of the PBX.</summary>
        public string PbxName { get; set; }
        /// <summary>Type of the PBX.</summary>
        public ATTPBXType PbxType { get; set; }
        /// <summary>State description.</summary>
        public string StatusDescription { get; set; }
        /// <summary>True asks for a restart of the PBX.</summary>
        public bool RestartPBX { get; set; }
        /// <summary>True while the PBX is being restarted.</summary>
        public bool ActionRunning { get; set; }
    }
}
