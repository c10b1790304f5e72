using System;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Parameter object listing the log files of one PBX or satellite, or of all.</summary>
    public class CFGPBXLogsLogfiles : ATVisualParamObject
    {
        /// <summary>PBX or satellite; null for all.</summary>
        public ATGuid? GuidPBX { get; set; }
        /// <summary>Time the files must cover; null for any.</summary>
        public DateTime? Time { get; set; }
        /// <summary>True for the whole day of Time.</summary>
        public bool WholeDay { get; set; }
        /// <summary>True for all files.</summary>
        public bool FindAll { get; set; }
        /// <summary>The files found: owner Guid, name, path, time.</summary>
        public Tuple<string, string, string, DateTime>[] Logs { get; set; }
        /// <summary>Name of the PBX or satellite.</summary>
        public string NamePBX { get; set; }
    }
}
