using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Parameter object of the line creation on a PBX: the call number regions and the action to run.</summary>
    public class CFGPBXLineCreation : ATVisualParamObject
    {
        /// <summary>What the action does.</summary>
        public enum enAction
        {
            /// <summary>Shows which lines would be created or deleted.</summary>
            ePreview,
            /// <summary>Creates the lines of the regions.</summary>
            eCreate,
            /// <summary>Deletes the lines of the regions.</summary>
            eDelete,
            /// <summary>Adds or changes the region AddModifyCallNumberRegionObjectID.</summary>
            eAddModifyCallNumberRegion,
            /// <summary>Removes the regions RemoveCallNumberRegionObjectIDs.</summary>
            eRemoveCallNumberRegions
        }

        private string m_pbxname;
        private string m_statusDescription;
        private DataSet m_callNumberRegions;

        /// <summary>Line creation for the named PBX with its regions and selection lists.</summary>
        public CFGPBXLineCreation(string a_pbxName, bool a_isIPPbx, string a_statusDescription, DataSet a_callNumberRegions, ListDictionary a_dialParamList, ListDictionary a_lineSettingList)
        {
            m_pbxname = a_pbxName;
            IsIPPbx = a_isIPPbx;
            m_statusDescription = a_statusDescription;
            m_callNumberRegions = a_callNumberRegions;
            DialParamList = a_dialParamList;
            LineSettingList = a_lineSettingList;
        }

        /// <summary>Name of the PBX.</summary>
        public string PbxName { get => m_pbxname; set => m_pbxname = value; }
        /// <summary>True for an IP PBX.</summary>
        public bool IsIPPbx { get; set; }
        /// <summary>Messages of the last run.</summary>
        public string StatusDescription { get => m_statusDescription; set => m_statusDescription = value; }
        /// <summary>Regions: tables "CallNumberRegionsDisplay" and "CallNumberRegions".</summary>
        public DataSet CallNumberRegions { get => m_callNumberRegions; set => m_callNumberRegions = value; }
        /// <summary>Selectable dial parameters (Guid to name; empty Guid = from the PBX).</summary>
        public ListDictionary DialParamList { get; set; }
        /// <summary>Selectable line settings (Guid to name).</summary>
        public ListDictionary LineSettingList { get; set; }
        /// <summary>The action to run.</summary>
        public enAction Action { get; set; }
        /// <summary>True while a creation or deletion is still running.</summary>
        public bool ActionRunning { get; set; }
        /// <summary>Display row ID of the region to change; unknown adds a region.</summary>
        public string AddModifyCallNumberRegionObjectID { get; set; }
        /// <summary>First number of the region.</summary>
        public string AddModifyCallNumberRegionFirstValue { get; set; }
        /// <summary>Last number of the region.</summary>
        public string AddModifyCallNumberRegionLastValue { get; set; }
        /// <summary>Dial parameter Guid of the region.</summary>
        public string AddModifyCallNumberRegionDialParmGuid { get; set; }
        /// <summary>Line setting Guid of the region.</summary>
        public string AddModifyCallNumberRegionLineSettingGuid { get; set; }
        /// <summary>Display row IDs of the regions to remove.</summary>
        public List<string> RemoveCallNumberRegionObjectIDs { get; set; } = new List<string>();
    }
}
