using System;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Parameter object packing the log files of a PBX or satellite for download.</summary>
    public class CFGPBXLogsDownloadLogfiles : ATVisualParamObject
    {
        /// <summary>PBX or satellite.</summary>
        public ATGuid GuidPBX { get; set; }
        /// <summary>Day or time of the files; null for today.</summary>
        public DateTime? CreationDate { get; set; }
        /// <summary>True for the whole day.</summary>
        public bool WholeDay { get; set; }
        /// <summary>True adds the configuration.</summary>
        public bool AddConfig { get; set; }
        /// <summary>True adds the dial parameters.</summary>
        public bool AddDialparams { get; set; }
        /// <summary>Path of the packed file; null when none was made.</summary>
        public string DataPath { get; set; }
        /// <summary>One-time download ticket of the packed file; null when none was made.</summary>
        public string DataUri { get; set; }
    }
}
