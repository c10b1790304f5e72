using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Parameter object of the line dialogs.</summary>
    public class CFGLineParam : ATVisualParamObject
    {
        private string m_name;
        private string m_addressDID;
        private string m_computer;
        private ATGuid m_dialParamGuid;
        private ATGuid m_pbxGuid;
        private bool m_active;
        private ATGuid m_lineSettingGuid;

        /// <summary>Line with all fields, its extended settings and the selection lists.</summary>
        public CFGLineParam(ATGuid a_guid, string a_name, DateTime a_modifyTimeStamp, string a_addressDID, ATGuid a_pbxGuid, ATGuid a_dialParamGuid,
            ATGuid a_lineSettingGuid, string a_computer, bool a_active, DataSet a_extendedSettings, ListDictionary a_dialParamList, ArrayList a_pbxList,
            ListDictionary a_lineSettingList)
        {
            Guid = a_guid;
            m_name = a_name;
            ModifyTimeStamp = a_modifyTimeStamp;
            m_addressDID = a_addressDID;
            m_pbxGuid = a_pbxGuid;
            m_dialParamGuid = a_dialParamGuid;
            m_lineSettingGuid = a_lineSettingGuid;
            m_computer = a_computer;
            m_active = a_active;
            ExtendedSettings = a_extendedSettings;
            DialParamList = a_dialParamList;
            PbxList = a_pbxList;
            LineSettingList = a_lineSettingList;
        }

        /// <summary>Line that only carries an error text.</summary>
        public CFGLineParam(string a_errorMessage)
        {
            ErrorMessage = a_errorMessage;
        }

        /// <summary>Guid; empty for a new line.</summary>
        public ATGuid Guid { get; set; }
        /// <summary>Name.</summary>
        public string Name { get => m_name; set => m_name = value; }
        /// <summary>Last modification time.</summary>
        public DateTime ModifyTimeStamp { get; set; }
        /// <summary>Extension (DID) of the line.</summary>
        public string AddressDID { get => m_addressDID; set => m_addressDID = value; }
        /// <summary>Computer.</summary>
        public string Computer { get => m_computer; set => m_computer = value; }
        /// <summary>Guid of the dial parameters.</summary>
        public ATGuid DialParamGuid { get => m_dialParamGuid; set => m_dialParamGuid = value; }
        /// <summary>Guid of the PBX.</summary>
        public ATGuid PbxGuid { get => m_pbxGuid; set => m_pbxGuid = value; }
        /// <summary>True when the line is deactivated.</summary>
        public bool Active { get => m_active; set => m_active = value; }
        /// <summary>Guid of the line setting.</summary>
        public ATGuid LineSettingGuid { get => m_lineSettingGuid; set => m_lineSettingGuid = value; }
        /// <summary>True when the line's PBX is deactivated.</summary>
        public bool PbxEnabled { get; set; }
        /// <summary>Extended settings (table "ExtendedSettings").</summary>
        public DataSet ExtendedSettings { get; set; }
        /// <summary>Selectable dial parameters (Guid to CFGDialParamListEntry).</summary>
        public ListDictionary DialParamList { get; set; }
        /// <summary>Selectable PBXs (DictionaryEntry of Guid string and CFGPBXListEntry).</summary>
        public ArrayList PbxList { get; set; }
        /// <summary>Selectable line settings (Guid to name).</summary>
        public ListDictionary LineSettingList { get; set; }
        /// <summary>Directory connector information of the object.</summary>
        public object DCObjectInfo { get; set; }
        /// <summary>Error text when the line could not be read; otherwise null.</summary>
        public string ErrorMessage { get; set; }
    }
}
