using System;
using System.Collections;
using CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    /// <summary>Parameter object of one virtual line of a user.</summary>
    public class CFGVirtualLineParm : ATVisualParamObject
    {
        /// <summary>Owner open modes offered for a line (stored as int in VirtualLineOwnerOpenMode).</summary>
        public enum CallNumberModes
        {
            /// <summary>Private line of its owner.</summary>
            Fix,
            /// <summary>Shared line, opened dynamically.</summary>
            Dynamic,
            /// <summary>Shared line of the logged-on user.</summary>
            LoggedOnUser,
            /// <summary>Private line that also follows the logged-on user.</summary>
            FixAndLoggedOnUser
        }

        private string m_name = string.Empty;
        private bool m_assignedUserAfterLogout;
        private bool m_displayInTeamAssistent;
        private string m_lineInfo = string.Empty;
        private int m_virtualLineOwnerOpenMode;
        private string m_realLineName = string.Empty;

        /// <summary>Line of the packed type: child index plus 1000000 for an any-device line or 2000000 for a conference line.</summary>
        public CFGVirtualLineParm(int a_packedType)
        {
            ChildIndex = a_packedType % 1000000;
            IsAnyDeviceLine = a_packedType / 1000000 == 1;
            IsConferenceLine = a_packedType / 1000000 == 2;
        }

        /// <summary>Guid of the virtual line; empty for a new one.</summary>
        public ATGuid Guid { get; set; }
        /// <summary>Position of the line among the user's lines; 0 is the primary line.</summary>
        public int ChildIndex { get; set; }
        /// <summary>Display name.</summary>
        public string Name { get => m_name; set => m_name = value; }
        /// <summary>Last modification time.</summary>
        public DateTime ModifyTimeStamp { get; set; }
        /// <summary>True when the line goes back to its owner after logout.</summary>
        public bool AssignedUserAfterLogout { get => m_assignedUserAfterLogout; set => m_assignedUserAfterLogout = value; }
        /// <summary>True when the line is shown in the team assistant.</summary>
        public bool DisplayInTeamAssistent { get => m_displayInTeamAssistent; set => m_displayInTeamAssistent = value; }
        /// <summary>Call number of the real line.</summary>
        public string LineInfo { get => m_lineInfo; set => m_lineInfo = value; }
        /// <summary>Owner open mode as int (CallNumberModes).</summary>
        public int VirtualLineOwnerOpenMode { get => m_virtualLineOwnerOpenMode; set => m_virtualLineOwnerOpenMode = value; }
        /// <summary>Selectable owner open modes (int to text).</summary>
        public Hashtable VirtualLineOwnerOpenModeList { get; set; }
        /// <summary>Name of the real line.</summary>
        public string RealLineName { get => m_realLineName; set => m_realLineName = value; }
        /// <summary>Guid of the real (PBX) line; empty when none.</summary>
        public ATGuid RealLineGuid { get; set; }
        /// <summary>Guid of the owning user.</summary>
        public ATGuid LineOwnerGuid { get; set; }
        /// <summary>True for a shared (dynamic) line.</summary>
        public bool IsDynamicLine { get; set; }
        /// <summary>True for an any-device line.</summary>
        public bool IsAnyDeviceLine { get; set; }
        /// <summary>True for a conference line.</summary>
        public bool IsConferenceLine { get; set; }
        /// <summary>PBX type of the real line.</summary>
        public ATTPBXType PbxTypeFromLine { get; set; }
    }
}
