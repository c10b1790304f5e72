namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Parameter object deleting the log files of a PBX or satellite.</summary>
    public class CFGPBXLogsDeleteLogfiles : ATVisualParamObject
    {
        /// <summary>PBX or satellite.</summary>
        public ATGuid GuidPBX { get; set; }
        /// <summary>True deletes the active files too.</summary>
        public bool DeleteActive { get; set; }
        /// <summary>True deletes the recent files.</summary>
        public bool DeleteRecent { get; set; }
    }
}
