using System;
using System.Collections.Generic;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Parameter object of the CTI log settings of a PBX.</summary>
    public class CFGCTILogParam : ATVisualParamObject
    {
        /// <summary>Log settings with the selectable modes and the PBX log folder.</summary>
        public CFGCTILogParam(string a_name, DateTime a_modifyTimeStamp, int a_logMode, string a_logPath, Dictionary<int, string> a_logModeList, string a_pbxLogFolder)
        {
            Name = a_name;
            ModifyTimeStamp = a_modifyTimeStamp;
            LogMode = a_logMode;
            LogPath = a_logPath;
            LogModeList = a_logModeList;
            PBXLogFolder = a_pbxLogFolder;
        }

        /// <summary>Name of the PBX.</summary>
        public string Name { get; set; }
        /// <summary>Last modification time.</summary>
        public DateTime ModifyTimeStamp { get; set; }
        /// <summary>Log mode as number (ATTPBXLogMode).</summary>
        public int LogMode { get; set; }
        /// <summary>Log path of the PBX.</summary>
        public string LogPath { get; set; }
        /// <summary>Selectable log modes in display order.</summary>
        public Dictionary<int, string> LogModeList { get; set; }
        /// <summary>Folder of the PBX logs.</summary>
        public string PBXLogFolder { get; set; }
    }
}
