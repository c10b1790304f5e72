namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Parameter object reading one log file.</summary>
    public class CFGPBXLogsLogfile : ATVisualParamObject
    {
        /// <summary>PBX the file belongs to.</summary>
        public ATGuid GuidPBX { get; set; }
        /// <summary>Path of the file.</summary>
        public string Path { get; set; }
        /// <summary>Characters to read; the end of the file is shown.</summary>
        public int MaxLength { get; set; }
        /// <summary>The text read.</summary>
        public string Log { get; set; }
    }
}
