namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Parameter object of the general PBX log settings.</summary>
    public class CFGCTILogsGeneralSettings : ATVisualParamObject
    {
        /// <summary>Settings with the default folder, the folder and the days logs are kept.</summary>
        public CFGCTILogsGeneralSettings(string a_defaultPBXLogFolder, string a_pbxLogFolder, int a_pbxLogAutoDeleteAfterDays)
        {
            DefaultPBXLogFolder = a_defaultPBXLogFolder;
            PBXLogFolder = a_pbxLogFolder;
            PBXLogAutoDeleteAfterDays = a_pbxLogAutoDeleteAfterDays;
        }

        /// <summary>Default folder of the PBX logs.</summary>
        public string DefaultPBXLogFolder { get; set; }
        /// <summary>Folder of the PBX logs.</summary>
        public string PBXLogFolder { get; set; }
        /// <summary>Days after which PBX logs are deleted.</summary>
        public int PBXLogAutoDeleteAfterDays { get; set; }
    }
}
